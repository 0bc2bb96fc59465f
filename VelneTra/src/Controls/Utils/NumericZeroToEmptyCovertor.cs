/*
 * Display converter: an int or double zero becomes an empty string, and every other value passes
 * through unchanged. Converting back gives 0 for blank text and otherwise parses the text as an
 * int.
 */
#pragma warning disable 1591
namespace VelneTra.Controls.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    internal class NumericZeroToEmptyCovertor : BasicConverter, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                var val = (int)value;
                if (val == 0)
                    return string.Empty;
                
                return value;
            }
            
            if (value is double)
            {
                var val = (double)value;
                if (val == 0.0d)
                    return string.Empty;

                return value;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value.ToString() is called before any check, so value must not be null.
            if (string.IsNullOrWhiteSpace(value.ToString()))
                return 0;

            // Text that is not an integer, such as "3.5", makes int.Parse throw FormatException.
            return int.Parse(value.ToString());
        }
    }
}
#pragma warning restore 1591
