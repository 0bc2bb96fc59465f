using System.Collections.Generic;
using EvidenceTranserObjects;


namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
    /// <summary>
    /// Strategy interface for filling racers into the Fights of SingleElimination sotrtition
    /// </summary>
    public interface IFillRacerStrategy
    {
        /// <summary>
        /// Must be set before FillRacers is called.
        /// </summary>
        IList<UserDto> Racers { get; set; }

        void FillRacers();
    }
}
