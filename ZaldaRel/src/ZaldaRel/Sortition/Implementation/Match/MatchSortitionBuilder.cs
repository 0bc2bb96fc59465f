/*
 * Builds a match between exactly two racers, played over several rounds of one fight each.
 * ShuffleRacers must run first: it reads the optional number of necessary wins, fills a lone
 * racer's opponent slot with a NullRacer, and throws for any count other than two. MakeSortition
 * then adds one round per necessary win, each pairing Racers[0] with Racers[1] in list order
 * rather than in the shuffled order.
 */
using System.Linq;
using VelneTra.Sortition.Model;
using EvidenceTranserObjects;
using Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.Match
{
    internal class MatchSortitionBuilder : BaseSortitionBuilder
    {
        private readonly global::Sortition.Implementation.Match.MatchSortition sortition;
        public global::Sortition.Implementation.Match.MatchSortition Sortition
        {
            get { return this.sortition; }
        }

        /// <summary>
        /// The number of rounds MakeSortition creates; it stays 2 unless the
        /// SORTITION_PARAMETER_NECESSARY_WINS parameter overrides it.
        /// </summary>
        private int necessaryWins = 2;

        public MatchSortitionBuilder(global::Sortition.Implementation.Match.MatchSortition sortition)
        {
            this.sortition = sortition;
        }

        public override void ShuffleRacers()
        {
            if (Parameters != null && Parameters.ContainsKey("SORTITION_PARAMETER_NECESSARY_WINS"))
            {
                necessaryWins = (int)Parameters["SORTITION_PARAMETER_NECESSARY_WINS"];
            }

            if(Racers.Count == 1)
            {
                this.Racers.Add(new ZaldaRel.Sortition.Dto.NullRacer());
            }

            if(Racers.Count != 2)
            {
                throw new System.ArgumentException("For Match sortition only 2 racers are allowed");
            }

            this.shuffeledRacers = global::Sortition.SortitionUtils.GetShuffeldList(this.Racers).ToArray<UserDto>();            
        }

        public void MakeSortition()
        {            
            // For example, three necessary wins give rounds 1, 2 and 3, each with the same two
            // racers.
            for (int i = 0; i < necessaryWins; i++)
            {
                var round = MakeRound(i+1, Racers[0], Racers[1]);
                this.Sortition.Rounds.Add(round);
            }
        }

        private Round MakeRound(int sequence, UserDto racer1, UserDto racer2)
        {
            Round round = new Round(sequence);
            Fight fight = new Fight();
            fight.Sequence = sequence;
            fight.Racer1 = racer1;
            fight.Racer2 = racer2;
            round.Fights.Add(fight);
            return round;
        }
        
    }
}
