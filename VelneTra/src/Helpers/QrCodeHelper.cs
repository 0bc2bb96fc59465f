/*
 * Normalises a scanned QR string, mapping '+' and listed lowercase Czech letters to digits and '='
 * to '-', then reads the user id before the first hyphen.
 */
using System;
using VelneTra.Localization;
using log4net;

namespace VelneTra.Helpers
{
    public class QrCodeHelper
    {
        private static ILog logger = LogManager.GetLogger("QrCodeHelper");

        /// <summary>
        /// Paired by index with replaceCharacters, so both arrays must keep the same length.
        /// </summary>
        private static readonly string[] illegalCharacters = { "+", "ě", "š", "č", "ř", "ž", "ý", "á", "í", "é", "=" };

        private static readonly string[] replaceCharacters = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-" };

        /// <summary>
        /// For example, "+ěš=AB" becomes "123-AB"; uppercase letters are left as they are.
        /// </summary>
        public static string ReplaceIllegalCharacters(string expression)
        {
            logger.Info("Entering ReplaceIllegalCharacters, expression: " + expression);
            string result = expression;
            for (int i = 0; i < illegalCharacters.Length; i++)
            {
                if (result.Contains(illegalCharacters[i]))
                {
                    result = result.Replace(illegalCharacters[i], replaceCharacters[i]);
                }
            }
            logger.Info("Leaving ReplaceIllegalCharacters, result: "+result);
            return result;
        }

        public static int ExtractUserId(string expression)
        {
            int result = 0;
            logger.Info("Entering ExtractUserId, expression: " + expression);
            // At least one '-' is required, and only the part before the first one is parsed.
            var vals = expression.Split('-');
            if (vals.Length < 2)
            {
                throw new InvalidOperationException(AppLocalizationManager.GetString("InvalidQrCode"));
            }
            int.TryParse(vals[0], out result);
            // A non-numeric prefix leaves result at 0, so it is rejected just like an id of 0.
            if (result == 0)
            {
                throw new InvalidOperationException(AppLocalizationManager.GetString("InvalidQrCodeParseError"));
            }
            logger.Info("Leaving ExtractUserId, result: " + result);
            return result;
        }
    }
}
