/*
 * A fight with two bracket positions and links to an ancestor pair of fights and one descendant
 * fight.
 */
using System;
using VelneTra.Sortition;
using Sortition.Model;

namespace ZaldaRel.Sortition.Model
{
    [Serializable]
    public class SingleEliminationFight : Fight
	{
        /// <summary>
        /// Id always equals Sequence; assigning Id has no effect.
        /// </summary>
        public override int Id
        {
            get
            {
                return Sequence;
            }
            set
            {

            }
        }

        public Tuple<Fight, Fight> AncestorFight { get; set; }

        public SingleEliminationFight DescendantFight { get; set; }

        public int Position1 { get; set;  }

        public int Position2 { get; set; }

        /// <summary>
        /// Racer1 and Racer2 must be non-null because both are copied directly. AncestorFight and
        /// DescendantFight are not carried over, so a copy stands outside any linked tree.
        /// </summary>
        public override Fight Copy()
        {
            var copy = new SingleEliminationFight
                {
                    Id = Id,
                    Sequence = Sequence,
                    Racer1 = Racer1.Copy(),
                    Racer2 = Racer2.Copy(),
                    FightResult = (FightResult == null) ? null : FightResult.Copy(),
                    Comment = Comment,
                    Position1 = this.Position1,
                    Position2 = this.Position2
                };

            return copy;
        }
    }
}
