namespace VelneTra.Server
{
    /// <summary>
    /// The single access point to the data: base reads and updates together.
    /// </summary>
    internal interface IEvidenceFacade : IEvidenceBaseDataFacade, IEvidenceUpdateDataFacade
    {
    }
}
