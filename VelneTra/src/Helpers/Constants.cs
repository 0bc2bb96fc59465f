namespace VelneTra.Helpers
{
    /// <summary>
    /// The format string puts the day before the month, with dots as separators.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Date and time full format constant
        /// </summary>
        public  const string FULL_DATE_FORMAT = "dd.MM.yyyy HH:mm:ss";
    }
}
