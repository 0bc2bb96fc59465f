namespace VelneTra.Controls
{
    /// <summary>
    /// Identifikace zamerovaneho MenuItemu pri asynchroniznich zmenach presunem dat mezi MEFy
    /// </summary>
    public enum TargetMenuItem
    {
        /// <summary>
        /// Vyber zapasu (na spideru)
        /// </summary>
        MatchSelection,

        /// <summary>
        /// Prezentace
        /// </summary>
        RacersRegistration,

        /// <summary>
        /// Noor stranka odchwat
        /// </summary>
        Sortition,

        /// <summary>
        /// Terminovka soutezi v danem turnaji
        /// </summary>
        MatchOrganization,

        /// <summary>
        /// Synchronizace dat
        /// </summary>
        DataSynchronization,

        /// <summary>
        /// Nastaveni
        /// </summary>
        Settings
    }
}
