/*
 * Defines the 8-place single elimination bracket, reporting its type and the code "SIN08". When a
 * main-bracket fight is checked, it runs the base check first. If
 * CorrectionFightMapper8.CorrectionMapping lists the fight's sequence, it then moves the fight's
 * loser into one slot of the matching correction fight and raises OnFightRacerUpdated for the
 * correction bracket.
 */
using ZaldaRel.Sortition.Events;
using ZaldaRel.Sortition.Model;
using Sortition.Implementation.SingleElimination;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace ZaldaRel.Sortition.Implementation.SingleElimination {
    /// <summary>
    /// Sortition pucharowy dla 8 zawodników
    /// </summary>
    public class SingleEliminationSortition8 : SingleEliminationSortition {
        public SingleEliminationSortition8()
            : base() {
        }

        public SingleEliminationSortition8(SingleEliminationSortition correctionSortitionParent)
            : base(correctionSortitionParent) {
        }

        public override SingleEliminationType SingleEliminationType {
            get { return SingleEliminationType.Racers8; }
        }

        public override string SortitionTypeCode {
            get { return "SIN08"; }
        }

        #region Parent Sortition Methods
        public override void CheckFightForCorrection(global::Sortition.Model.Fight sourceFight) {
            base.CheckFightForCorrection(sourceFight);

            // Maps a main fight sequence to one pair: the correction fight sequence and the slot,
            // where 1 means Racer1 and any other value means Racer2. The builder's
            // FinishUncompleteFights reads the same map to seat the NullRacer losers of
            // first-round walkovers.
            Dictionary<int, Tuple<int, int>> mapping = CorrectionFightMapper8.CorrectionMapping;

            if (mapping.ContainsKey(sourceFight.Sequence)) {
                Tuple<int, int> map = mapping[sourceFight.Sequence];
                var fight = (CorrectionSortition.Fights.Where(f => f.Sequence == map.Item1)).SingleOrDefault();

                Debug.Assert(fight != null);

                // The event carries the correction bracket id, the correction fight id and the new
                // racer's id, so listeners can update that single slot.
                if (map.Item2 == 1) {
                    fight.Racer1 = sourceFight.FightResult.Loser;
                    OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, fight.Id, fight.Racer1.Id, FightRacerPosition.Racer1));
                } else {
                    fight.Racer2 = sourceFight.FightResult.Loser;
                    OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, fight.Id, fight.Racer2.Id, FightRacerPosition.Racer2));
                }
            }
        }
        #endregion

    }
}
