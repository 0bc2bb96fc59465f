/*
 * Static helpers for XML serialization round trips with XmlSerializer, for building a
 * weight-category tooltip, and for checking whether text is acceptable numeric input.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using EvidenceTranserObjects;
using VelneTra.Localization;

namespace VelneTra.Helpers
{
    public static class Utils
    {
        public static string Serialize<T>(T toSerialize)
        {
            return Serialize(toSerialize, string.Empty);
        }

        /// <summary>
        /// Serializes into a memory stream, rewinds it to the start and reads the bytes back as one
        /// string.
        /// </summary>
        public static string Serialize<T>(T toSerialize, string defaultNamespace)
        {
            string result = string.Empty;
            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(stream, toSerialize);

                stream.Seek(0, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                }
            }
            return result;
        }

        /// <summary>
        /// Encodes the text as UTF-8 bytes before parsing; malformed input makes XmlSerializer
        /// throw rather than return default(T).
        /// </summary>
        public static T Deserialize<T>(string source)
        {
            T result = default(T);
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(source)))
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                result = (T)xs.Deserialize(stream);
            }
            return result;
        }

        public static ToolTip CreateWeightCategoryTooltip(WeightCategoryDto weightCategory)
        {
            ToolTip res = new ToolTip();
            string wtText = string.Format("{0} kg", weightCategory.WeightTo);
            // A WeightTo of 999 is replaced by the localized unlimited text in parentheses.
            if (weightCategory.WeightTo == 999)
                wtText = string.Format("({0})", AppLocalizationManager.GetString("Unlimited"));
            res.Content = string.Format("{0}: {1} kg\n{2}: {3}",
                                        AppLocalizationManager.GetString("WeightFrom"),
                                        weightCategory.WeightFrom,
                                        AppLocalizationManager.GetString("WeightTo"),
                                        wtText);
            return res;
        }

        /// <summary>
        /// Returns false for null or empty input. It returns true when the text exactly equals one
        /// of the current culture's number symbols, such as a decimal separator or a sign.
        /// Otherwise it returns true only if every character is a digit: "12" passes and "1.5"
        /// fails. Char.IsDigit accepts any Unicode decimal digit.
        /// </summary>
        public static bool AreAllValidNumericChars(string str)
        {
            if (string.IsNullOrEmpty(str)) return false;
            bool ret = true;

            if (str == System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.CurrencySymbol
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.NegativeSign
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.NegativeInfinitySymbol
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.PercentDecimalSeparator
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.PercentGroupSeparator
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.PercentSymbol
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.PerMilleSymbol
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol
                | str == System.Globalization.NumberFormatInfo.CurrentInfo.PositiveSign) return ret;

            int n = str.Length;

            for (int i = 0; i < n; i++)
            {
                char c = str[i];
                ret &= Char.IsDigit(c);
            }

            return ret;
        }
    }
}
