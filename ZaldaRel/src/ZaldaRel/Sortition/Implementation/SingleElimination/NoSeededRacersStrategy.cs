/*
 * Fills first-round slots from Racers in club order, then pads the rest with NullRacer through the
 * base class.
 */
using System.Linq;
using ZaldaRel.Sortition.Model;
using log4net;
using Sortition.Implementation.SingleElimination;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
    public class NoSeededRacersStrategy : FillRacerStrategy
    {
        private ILog logger = LogManager.GetLogger("App");

        public NoSeededRacersStrategy(SingleEliminationSortition sortition)
            : base(sortition)
        {

        }

        public override void FillRacers()
        {
            var positions = sortition.Rounds[0].Fights.Count * 2 - Racers.Count;
            // Orders racers by ClubId, then Club, so racers of one club take consecutive
            // positions; no randomness is applied here.
            var shuffled = Racers.OrderBy(r => r.ClubId).ThenBy(r => r.Club).ToList();

            for (int i = 0; i < shuffled.Count; i++)
            {
                var position = i + 1;
                logger.Info("position:" + position);

                // The i-th racer goes to position i+1, in the first first-round fight whose
                // Position1 or Position2 matches. Every position up to Racers.Count must exist,
                // and a copy of the racer is stored.
                var fight = sortition.Rounds[0].Fights.Where(f => (f as SingleEliminationFight).Position1 == position || (f as SingleEliminationFight).Position2 == position).FirstOrDefault() as SingleEliminationFight;
                System.Diagnostics.Debug.Assert(fight != null);
                if (fight.Position1 == position)
                {
                    fight.Racer1 = shuffled[i].Copy();
                }
                else
                {
                    fight.Racer2 = shuffled[i].Copy();
                }
            }

            FillNullRacers();
        }
    }
}
