namespace VelneTra.Helpers
{
    /// <summary>
    /// An enumeration describing various racer operations
    /// </summary>
    public enum SortitionRacerChangeType
    {
        /// <summary>
        /// Neni vybrany typ operace
        /// </summary>
        None = 0,

        /// <summary>
        /// Insert novy zavodnik ze sbormiste
        /// </summary>
        New = 1,

        /// <summary>
        /// Zmena zavodnika
        /// </summary>
        Change = 2,

        /// <summary>
        /// Delete zavodnika
        /// </summary>
        Delete = 3,

        /// <summary>
        /// Zavodnik je presunut do zapasu A do tabulky dob-zavodu
        /// </summary>
        MoveToDrop = 4,

        /// <summary>
        /// Zavodnik je presunut z tabulky dob-zavodu do zapasu A
        /// </summary>
        MoveFromDrop = 5
    }
}
