namespace VelneTra
{
    /// <summary>
    /// Typ Tabu v SettingsSortitionSizeView 
    /// </summary>
    public enum SettingsTab
    {
        /// <summary>
        /// The common settings tab.
        /// </summary>
        CommonSettingsTab,

        /// <summary>
        /// The print export import settings tab.
        /// </summary>
        PrintExportImportTab,

        /// <summary>
        /// QR code nastaveni
        /// </summary>
        QrSettingsTab
    }
}
