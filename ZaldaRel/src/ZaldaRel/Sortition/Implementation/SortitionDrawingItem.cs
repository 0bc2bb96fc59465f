/*
 * Pairs a drawing item type with a fight, a racer position in that fight and a drop label, and can
 * produce an independent copy.
 */
using Sortition.Model;
using ZaldaRel.Sortition.Model;

namespace ZaldaRel.Sortition.Implementation
{
    public class SortitionDrawingItem
    {
        public SortitionDrawingItemType ItemType { get; set; }

        public Fight Fight { get; set; }

        public FightRacerPosition FightRacerPosition { get; set; }

        /// <summary>
        /// Drop label for this item
        /// </summary>
        public DropLabelInfo DropLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Fight and DropLabel are copied through their own Copy methods and stay null when they
        /// are null; ItemType and FightRacerPosition are assigned as they are.
        /// </summary>
        public SortitionDrawingItem Copy()
        {
            var copy = new SortitionDrawingItem
            {
                ItemType = ItemType,
                Fight = (Fight == null) ? null : Fight.Copy(),
                FightRacerPosition = this.FightRacerPosition,
				DropLabel = (DropLabel == null) ? null : DropLabel.Copy()
            };

            return copy;
        }
    }
}
