namespace VelneTra.Controls
{
    /// <summary>
    /// Ukazuje jaka obrazovka se ma zobrazit pri navratu ze sortice/spideru
    /// </summary>
    public enum ReturnPageEnum
    {
#pragma warning disable 1591
        /// <summary>
        /// Registrace/Prihlasovani na turnaj.Tato je default varianta chovani.
        /// </summary>
        EventRegistrationView,

        /// <summary>
        /// Detail/Terminovka soutezi u vybraneho turnaje
        /// </summary>
        EventDetailView
#pragma warning restore 1591
    }
}
