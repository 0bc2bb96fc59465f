/*
 * Ranks round-robin entries. Entries are grouped by wins and then points, best first, and a group
 * of one takes the next place. Inside a tied group, each entry is scored by its wins in recorded
 * fights against the other members of that group, and subgroups are ordered by that score
 * descending and then by ManualWeight ascending. Entries that are still tied share a place and are
 * flagged NeedsManualOrdering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Model;
using Sortition.Dto;
using EvidenceTranserObjects;
using Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.RoundRobin
{
    public class RoundRobinResultCalculator : ResultCalculator
    {
        public RoundRobinResultCalculator(global::Sortition.Implementation.RoundRobin.RoundRobinSortition sortition)
            : base(sortition)
        {
        }

        /// <summary>
        /// Ranks the given list as it stands; the Order and NeedsManualOrdering values of its items
        /// are overwritten in place.
        /// </summary>
        public ResultInfo GetResults(List<WinnerOrderDto> standings)
        {
            return this.Calculate(standings);
        }

        public override ResultInfo GetResults()
        {
            ResultInfo info = new ResultInfo();
            var extractedResults = this.ExtractResults();
            return GetResults(extractedResults);
        }

        private List<WinnerOrderDto> SetOrder(List<WinnerOrderDto> results)
        {
            foreach (var result in results)
            {
                // Opponents are the other entries of the same tie group, as judged by
                // WinnerOrderDto.Equals.
                var opponents = results.Where(op => !op.Equals(result));
                // Order holds this head-to-head win count only for a short time; Calculate later
                // overwrites it with the final place.
                result.Order = this.ReadBilanceWithOpponents(result.Racer, opponents);
            }

            results = results.OrderByDescending(i => i.Order).ToList();
            return results;
        }

        private ResultInfo Calculate(List<WinnerOrderDto> extractedResults)
        {
            ResultInfo info = new ResultInfo();
            var results = from rs in extractedResults
                          group rs by new { rs.Wins, rs.Points } into grs
                          orderby grs.Key.Wins descending, grs.Key.Points descending
                          select new { Points = grs.Key.Points, Wins = grs.Key.Wins, Items = grs.ToList() };

            int order = 1;
            int drawnRankings = 1;

            List<WinnerOrderDto> orderedResults = new List<WinnerOrderDto>();

            foreach (var result in results)
            {
                if (result.Items.Count == 1)
                {
                    var item = result.Items.First();
                    item.Order = order;
                    orderedResults.Add(item);
                    order++;
                    drawnRankings++;

                    continue;
                }

                // Example: A and B both have 3 wins and 9 points, and A beat B. A scores 1 and B
                // scores 0, so A takes the current place and B the next one.
                var resultsSorted = this.SetOrder(result.Items);

                // Entries with the same head-to-head score are ordered by ManualWeight, lowest
                // first, and only entries that are equal on both values stay together.
                var sortedResults = from srt in resultsSorted
                                    group srt by new { srt.Order, srt.ManualWeight } into gsrt
                                    orderby gsrt.Key.Order descending, gsrt.Key.ManualWeight
                                    select new { Order = gsrt.Key.Order, ManualWeight = gsrt.Key.ManualWeight, Items = gsrt.ToList() };

                foreach (var rslt in sortedResults)
                {
                    // A lone entry here gets its own place and has the manual flag cleared; a lone
                    // top-level group entry keeps its flag unchanged.
                    if (rslt.Items.Count == 1)
                    {
                        WinnerOrderDto item = rslt.Items.First();
                        item.Order = order;
                        item.NeedsManualOrdering = false;

                        orderedResults.Add(item);

                        order++;

                        continue;
                    }

                    foreach (var itm in rslt.Items)
                    {
                        itm.Order = order;
                        itm.NeedsManualOrdering = true;
                        orderedResults.Add(itm);
                    }

                    // Tied entries share one place, and the counter then moves past them. For
                    // example, two tied at place 3 leave the next entry at place 5.
                    order = order + rslt.Items.Count;
                }
            }

            info.Results = orderedResults;
            return info;
        }

        /// <summary>
        /// Counts the fights against the given opponents that the racer won. Pairs with no recorded
        /// result add nothing, and only the first matching fight for each opponent is counted.
        /// </summary>
        private int ReadBilanceWithOpponents(UserDto racer, IEnumerable<WinnerOrderDto> opponents)
        {
            int winCount = 0;

            foreach (var opponent in opponents)
            {
                var fight = this.FindFight(racer, opponent.Racer);

                if (fight != null && fight.FightResult != null)
                {
                    if (fight.FightResult.Winner.Equals(racer))
                    {
                        winCount++;
                    }
                }
            }

            return winCount;
        }

        /// <summary>
        /// Searches co.Fights for the first fight with a result between the two racers, in either
        /// seat order, and returns null when none matches.
        /// </summary>
        private Fight FindFight(UserDto racer1, UserDto racer2)
        {
            var matchingFights = this.co.Fights.Where(f => f.FightResult != null && ((f.Racer1.Equals(racer1) && f.Racer2.Equals(racer2)) || (f.Racer2.Equals(racer1) && f.Racer1.Equals(racer2))));

            return matchingFights.FirstOrDefault();
        }
    }
}
