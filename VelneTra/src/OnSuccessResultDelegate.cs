namespace VelneTra
{
    /// <summary>
    /// The on success result delegate.
    /// </summary>
    /// <param name="args">
    /// The args.
    /// </param>
    public delegate void OnSuccessResultDelegate(SuccessResultGeneralEvent args);
}
