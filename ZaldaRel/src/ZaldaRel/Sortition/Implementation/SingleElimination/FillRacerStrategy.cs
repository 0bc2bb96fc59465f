/*
 * Base for strategies that place racers into the first round of a SingleEliminationSortition;
 * subclasses implement FillRacers and may finish with FillNullRacers.
 */
using System.Collections.Generic;
using ZaldaRel.Sortition.Dto;
using ZaldaRel.Sortition.Implementation.SingleElimination;
using Sortition.Implementation.SingleElimination;
using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
    public abstract class FillRacerStrategy : IFillRacerStrategy
    {

        protected SingleEliminationSortition sortition;

        public abstract void FillRacers();

        public FillRacerStrategy(SingleEliminationSortition sortition)
        {
            this.sortition = sortition;
        }

        public IList<UserDto> Racers { get; set; }

        /// <summary>
        /// Moves a lone Racer2 into Racer1 and puts a new NullRacer in the empty second slot. The
        /// assertion that each fight has a racer runs only in debug builds.
        /// </summary>
        public void FillNullRacers()
        {
            foreach (var fight in sortition.Rounds[0].Fights)
			{
				System.Diagnostics.Debug.Assert(fight.Racer1 != null || fight.Racer2 != null);

				if (fight.Racer1 == null)
				{
					fight.Racer1 = fight.Racer2;
					fight.Racer2 = new NullRacer();
				}
				else if (fight.Racer2 == null)
				{
					fight.Racer2 = new NullRacer();
				}
			}
        }

    }
}
