/*
 * Describes the configuration of a combined competition system.
 */
using System;
using System.Collections.Generic;


namespace ZaldaRel.Sortition.Interfaces
{
    /// <summary>
    /// Definition of the Combined Sortition system
    /// </summary>
    public interface ICombinedSortitionSystem
    {
        int Id { get; set; }

        int Racers { get; set; }

        string Description { get; set; }
        
        /// <summary>
        /// CombinedSortition reads each rule as (group name, place, first-round final fight, slot 1
        /// for Racer1, otherwise Racer2).
        /// </summary>
        IList<Tuple<string, int, int, int>> QualificationRules { get; }

        IDictionary<string, int> SortitionRules { get; }

        bool UseCorrectionSortition { get; set; }

        string PlayingSystemEncoded { get; set; }

        string SortitionSystemEncoded { get; set; }
    }
}
