using log4net;
using System;
using System.Windows.Data;
using VelneTra.Localization;

namespace VelneTra.Helpers
{
    /// <summary>
    /// Binding converter that ignores the bound value and turns the converter parameter into the
    /// localized label of the menu item that toggles the named setting.
    /// </summary>
    public sealed class ContextMenuSettingsConverter : IValueConverter
    {
        public const string SETTINGS_CACHE = "SETTINGS_CACHE";
        public const string SETTINGS_QR_CODE = "SETTINGS_QR_CODE";
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the two constants above are recognised; a null, empty or unknown parameter
            // gives null.
            var param = System.Convert.ToString(parameter);
            if (string.IsNullOrEmpty(param))
                return null;
            switch (param)
            {
                case SETTINGS_CACHE:
                    return ManageResultValue(Properties.Settings.Default.ENABLE_CLIENT_CACHE, "EnableClientCache", "DisableClientCache");
                case SETTINGS_QR_CODE:
                    return ManageResultValue(Properties.Settings.Default.SHOW_QR_CODE, "ShowAuxiliaryQrCode", "HideAuxiliaryQrCode");
                default:
                    return null;
            }
        }

        /// <summary>
        /// The label names the opposite action: when the setting is on it offers to turn it off
        /// (falseValue), otherwise to turn it on (trueValue).
        /// </summary>
        private string ManageResultValue(bool sourceSettings, string trueValue, string falseValue)
        {
            var collection = AppLocalizationManager.GetString(trueValue);
            if (!sourceSettings)
                return collection;
            return AppLocalizationManager.GetString(falseValue);
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way binding only.
            throw new NotSupportedException();
        }

        #endregion
    }
}
