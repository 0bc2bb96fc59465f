/*
 * Defines how sortitions are offered and built for a set of racers.
 */
using System.Collections.Generic;
using EvidenceTranserObjects;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Interfaces;
using Sortition;


namespace ZaldaRel.Sortition.Interfaces
{
    /// <summary>
    /// Definition of sortition factory
    /// </summary>
    public interface ISortitionFactory
    {
        /// <summary>
        /// Lists the configurations that are possible for the given racers.
        /// </summary>
        IList<SortitionConfiguration> GetPossibleSortitions(IList<UserDto> racers);

        /// <summary>
        /// Builds the sortition for the chosen type, with parameters passed on to it.
        /// </summary>
        ISortition CreateSortitionByType(IList<UserDto> racers, SortitionType sortitionType, IDictionary<string, object> parameters);
        List<SortitionConfiguration> GetCombinedSortitionsConfigurations(int racersCount, SortitionConfiguration configuration);
    }
}
