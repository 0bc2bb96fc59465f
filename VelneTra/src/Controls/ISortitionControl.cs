namespace VelneTra.Controls
{
    using global::Sortition;
    using global::Sortition.Model;

    /// <summary>
    /// Rozhrani pro sorticku a spider
    /// </summary>
    public interface ISortitionControl
    {
        /// <summary>
        /// Ziska nebo nastavi sorticku prislusejici s tabulkou
        /// </summary>
        ISortition Sortition { get; set; }

        /// <summary>
        /// Znovu obnovi tabulku
        /// </summary>
        void Refresh();

        /// <summary>
        /// Ziska nebo nastavi parametr zda je tabulka urena ke sortici nebo v anonymnim modu
        /// </summary>
        EditMode EditMode { get; set; }

        /// <summary>
        /// Metoda pro premovani na spideru
        /// </summary>
        /// <param name="fireSortitionChangedEvent">Zda se ma odpalit sortitionChanged event</param>
        void UpdateItem(bool fireSortitionChangedEvent);
    }
}
