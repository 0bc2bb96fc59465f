/*
 * Builds a round-robin schedule from the shuffled racers, using fixed pairing tables for three to
 * six racers, with one fight in each round. In every table each pair of racers meets exactly once,
 * giving 3, 6, 10 or 15 rounds. Any other count adds no rounds at all, and shuffeledRacers must be
 * filled before MakeSortition runs.
 */
using VelneTra.Sortition.Model;
using Sortition.Extensions;
using EvidenceTranserObjects;
using Sortition.Model;
namespace ZaldaRel.Sortition.Implementation.RoundRobin
{
    public class RoundRobinSortitionBuilder : BaseSortitionBuilder
    {
        private readonly global::Sortition.Implementation.RoundRobin.RoundRobinSortition sortition;
        public global::Sortition.Implementation.RoundRobin.RoundRobinSortition Sortition
        {
            get { return this.sortition; }
        }

        public RoundRobinSortitionBuilder(global::Sortition.Implementation.RoundRobin.RoundRobinSortition sortition)
        {
            this.sortition = sortition;
        }

        public void MakeSortition()
        {
            if (this.shuffeledRacers.Count == 3)
            {
                this.Sortition.Rounds.Add(MakeRound(1, 1, 2));
                this.Sortition.Rounds.Add(MakeRound(2, 1, 3));
                this.Sortition.Rounds.Add(MakeRound(3, 2, 3));
            }
            else if (this.shuffeledRacers.Count == 4)
            {
                // With four racers, a racer can appear in two rounds in a row; for example, racer
                // 3 plays in rounds 2 and 3.
                this.Sortition.Rounds.Add(MakeRound(1, 1, 2));
                this.Sortition.Rounds.Add(MakeRound(2, 3, 4));
                this.Sortition.Rounds.Add(MakeRound(3, 1, 3));
                this.Sortition.Rounds.Add(MakeRound(4, 2, 4));
                this.Sortition.Rounds.Add(MakeRound(5, 1, 4));
                this.Sortition.Rounds.Add(MakeRound(6, 2, 3));
            }
            else if (this.shuffeledRacers.Count == 5)
            {
                // In this table and in the six-racer table, no racer appears in two consecutive
                // rounds.
                this.Sortition.Rounds.Add(MakeRound(1, 1, 2));
                this.Sortition.Rounds.Add(MakeRound(2, 3, 4));
                this.Sortition.Rounds.Add(MakeRound(3, 1, 5));
                this.Sortition.Rounds.Add(MakeRound(4, 2, 3));
                this.Sortition.Rounds.Add(MakeRound(5, 4, 5));
                this.Sortition.Rounds.Add(MakeRound(6, 1, 3));
                this.Sortition.Rounds.Add(MakeRound(7, 2, 4));
                // The index listed first becomes Racer1, so here racer 5 takes the first seat.
                this.Sortition.Rounds.Add(MakeRound(8, 5, 3));
                this.Sortition.Rounds.Add(MakeRound(9, 1, 4));
                this.Sortition.Rounds.Add(MakeRound(10, 2, 5));
            }
            else if (this.shuffeledRacers.Count == 6)
            {
                this.Sortition.Rounds.Add(MakeRound(1, 1, 2));
                this.Sortition.Rounds.Add(MakeRound(2, 3, 4));
                this.Sortition.Rounds.Add(MakeRound(3, 5, 6));
                this.Sortition.Rounds.Add(MakeRound(4, 1, 4));
                this.Sortition.Rounds.Add(MakeRound(5, 2, 6));
                this.Sortition.Rounds.Add(MakeRound(6, 3, 5));
                this.Sortition.Rounds.Add(MakeRound(7, 1, 6));
                this.Sortition.Rounds.Add(MakeRound(8, 4, 5));
                this.Sortition.Rounds.Add(MakeRound(9, 2, 3));
                this.Sortition.Rounds.Add(MakeRound(10, 1, 5));
                this.Sortition.Rounds.Add(MakeRound(11, 6, 3));
                this.Sortition.Rounds.Add(MakeRound(12, 4, 2));
                this.Sortition.Rounds.Add(MakeRound(13, 1, 3));
                this.Sortition.Rounds.Add(MakeRound(14, 5, 2));
                this.Sortition.Rounds.Add(MakeRound(15, 6, 4));
            }
        }
        

        

        /// <summary>
        /// The sequence number is set on the Round only, and the Fight built by MakeFight keeps its
        /// Sequence at the default of 0.
        /// </summary>
        private Round MakeRound(int sequence, int racer1Index, int racer2Index)
        {
            Round round = new Round(sequence);            
            Fight fight = new Fight();
            // Indexes are 1-based, so index 1 picks shuffeledRacers[0], and the largest index in a
            // table equals the racer count that table handles.
            round.Fights.Add(MakeFight(this.shuffeledRacers[racer1Index - 1], this.shuffeledRacers[racer2Index - 1]));
            return round;
        }

        /// <summary>
        /// Only the two racers are set; Id, Sequence, FightResult and Comment stay at their
        /// defaults.
        /// </summary>
        private Fight MakeFight(UserDto racer1, UserDto racer2)
        {
            Fight fight = new Fight();
            fight.Racer1 = racer1;
            fight.Racer2 = racer2;
            return fight;
        }
    }
}
