using EvidenceTranserObjects;
using ZaldaRel.Sortition.Model;


namespace ZaldaRel.Sortition.Interfaces
{
    /// <summary>
    /// Common result calculator interface
    /// </summary>
    interface IResultCalculator
    {
        /// <summary>
        /// Its Results list supplies the Winners of a sortition.
        /// </summary>
        ResultInfo GetResults();
    }
}
