namespace VelneTra.Controls
{
    /// <summary>
    /// Slouzi k rozpoznani, zda se pouziva spider pro odchwat nebo pro nastavovani poradi zavodniku.
    /// </summary>
    public enum EditMode { Sortition, Control, ReadOnly }
}
