/*
 * Builds a combined sortition in place. It first checks the racer count, then picks the
 * configuration whose racer count matches, and whose Id equals EXTERNAL_ID when one is given. It
 * splits the shuffled racers into consecutive slices sized by the configuration's rules and adds
 * one round robin qualification sub-sortition per slice. Finally it attaches a single elimination
 * final with no repassage, whose entrants are all NullRacer placeholders. The parameters must hold
 * a CombinedSortitionSystem list before MakeSortition is called.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Sortition.Implementation.Combined;
using Sortition.Implementation.SingleElimination;
using Sortition.Implementation;

using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation.Combined;
using ZaldaRel.Sortition.Dto;
using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Implementation.Combined
{
    public class CombinedSortitionBuilder : BaseSortitionBuilder
    {
        private CombinedSortition sortition;
        private readonly SortitionFactory factory;

        public CombinedSortition Sortition { get { return sortition; } }

        public CombinedSortitionBuilder(CombinedSortition sortition, SortitionFactory factory)
        {
            this.sortition = sortition;
            this.factory = factory;
        }

        internal void MakeSortition()
        {
            ValidateRacers();
            // A value that is not an int gives null here, and the configuration is then chosen by
            // racer count alone.
            var externalId = Parameters["EXTERNAL_ID"] as int?;
            var combinedSortitionSystemList = Parameters["CombinedSortitionSystem"] as List<CombinedSortitionSystem>;
            int racersCount = ShuffeledRacers.Count;

            CombinedSortitionSystem combinedSortitionSystem;
            // SingleOrDefault throws when two configurations match, so without an external id each
            // racer count may appear only once in the list.
            if (!externalId.HasValue)
                combinedSortitionSystem = combinedSortitionSystemList.Where(ss => ss.Racers == racersCount).SingleOrDefault();
            else
                combinedSortitionSystem = combinedSortitionSystemList.Where(ss => ss.Racers == racersCount && ss.Id == externalId).SingleOrDefault();

            if (combinedSortitionSystem == null)
            {
                throw new BadSortitionConfigurationException(string.Format("Cannot find any Combined sortition configuration for {0} users. \n Please check your configuration.", racersCount));
            }

            // This is checked only in debug builds: the slice sizes must add up to the configured
            // count, otherwise the loop below makes short slices or leaves racers out.
            System.Diagnostics.Debug.Assert(combinedSortitionSystem.Racers == combinedSortitionSystem.SortitionRules.Sum(x => x.Value));
            
            sortition.CombinedSortitionSystem = combinedSortitionSystem;

            // n is the offset into the shuffled list; with rules A:4 and B:4, A takes racers 0 to
            // 3 and B takes racers 4 to 7.
            int n = 0;
            foreach (var item in combinedSortitionSystem.SortitionRules)
            {
                var users = shuffeledRacers.Skip(n).Take(item.Value).ToList();
                CombinedRoundRobinSortition subSortition = factory.CreateCombinedRoundRobinSortition(users, Parameters);
                subSortition.Name = item.Key;
                sortition.AddQualificationSortition(subSortition);
                n += item.Value;
            }

            var finalRacers = getFinalRacers(combinedSortitionSystem.Racers);
            var finalParameters = new Dictionary<string, object>() { { "PARAMETER_REPASSAGE_TYPE", SingleElimination.SingleEliminationRepasage.NoRepasage } };
            var s = factory.CreateSortitionByType(finalRacers, SortitionType.SingleElimination, finalParameters);
            s.ParentSortitionId = this.Sortition.Id;
            this.Sortition.FinalSortition = s as SingleEliminationSortition;          
        }

        /// <summary>
        /// Returns only placeholders: a count of 6 to 8 gives 4, 9 to 16 gives 8, 17 to 32 gives
        /// 16, and any other count gives an empty list.
        /// </summary>
        private IList<UserDto> getFinalRacers(int count)
        {
            IList<UserDto> finalRacers = new List<UserDto>();

            int nullCount = 0;

            if (count >= 6 && count < 9)
                nullCount = 4;
            else if (count >= 9 && count < 17)
                nullCount = 8;
            else if (count >= 17 && count < 33)
                nullCount = 16;

            for (int i = 0; i < nullCount; i++)
                finalRacers.Add(new NullRacer());

            return finalRacers;
        }

        private void ValidateRacers()
        {
            if (Racers.Count < 6 || Racers.Count > 32)
            {
                throw new System.InvalidOperationException("Combined sortition is supposed only for racers count in the range 6 to 32.");
            }
        }
    }
}
