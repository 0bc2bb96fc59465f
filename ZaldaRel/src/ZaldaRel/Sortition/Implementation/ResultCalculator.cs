/*
 * Base for result calculators that tally the finished fights of an ISortition into one
 * WinnerOrderDto per racer; subclasses build GetResults on that tally.
 */
using System.Collections.Generic;
using System.Linq;
using ZaldaRel.Sortition.Model;
using Sortition;
using EvidenceTranserObjects;
using Sortition.Dto;

namespace ZaldaRel.Sortition.Implementation
{
    public abstract class ResultCalculator : ZaldaRel.Sortition.Interfaces.IResultCalculator
    {
        #region fields

        /// <summary>
        /// The sortition whose Fights are read; assigned once by the constructor.
        /// </summary>
        protected readonly ISortition co;

        #endregion
        #region properties
        #endregion
        #region methodes

        /// <summary>
        /// Gets the results.
        /// </summary>
        public abstract ResultInfo GetResults();

        #endregion
        #region main

        protected ResultCalculator(ISortition sortition)
        {
            co = sortition;
        }

        /// <summary>
        /// Skips fights with no FightResult and adds the winner and loser to a dictionary keyed by
        /// UserDto, creating each entry the first time a racer appears. Example: A beats B 3 to 1,
        /// then A beats C 2 to 0. That gives A Points 5, Matches 2, Wins 2; B Points 1, Matches 1,
        /// Looses 1; and C Points 0, Matches 1, Looses 1. The list follows dictionary order, not
        /// ranking, and racers with no finished fight are absent.
        /// </summary>
        protected List<WinnerOrderDto> ExtractResults()
        {
            var resultsHashtable = new Dictionary<UserDto, WinnerOrderDto>(0);

            foreach (var fight in co.Fights)
            {
                if (fight.FightResult == null)
                    continue;

                var fr = fight.FightResult;

                //Winner ************************
                if (!resultsHashtable.ContainsKey(fr.Winner))
                {
                    resultsHashtable.Add(fr.Winner, new WinnerOrderDto { Racer = fr.Winner });
                }

                var winner = resultsHashtable[fr.Winner];

                winner.Points += fr.WinnerPoints;
                winner.Matches += 1;
                winner.Wins += 1;

                //Loser *************************
                if (!resultsHashtable.ContainsKey(fr.Loser))
                {
                    resultsHashtable.Add(fr.Loser, new WinnerOrderDto { Racer = fr.Loser });
                }

                var loser = resultsHashtable[fr.Loser];

                loser.Points += fr.LoserPoints;
                loser.Matches += 1;
                loser.Looses += 1;
            }

            var results = resultsHashtable.Values.ToList();

            return results;
        }

        #endregion
    }
}
