namespace VelneTra.Controls
{
    using VelneTra.Localization;

    /// <summary>
    /// Event pro menu item request
    /// </summary>
    /// <param name="target">Cil menu requestu</param>
    public delegate void OnMenuItemRequest(TargetMenuItem target);
}
