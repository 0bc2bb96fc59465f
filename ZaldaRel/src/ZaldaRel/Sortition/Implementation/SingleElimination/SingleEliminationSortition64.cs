/*
 * Defines the 64-place single elimination bracket: it reports its type and code, and when a
 * main-bracket fight is resolved it copies racers into the linked correction bracket. Both
 * overrides run the base handling first, then look up the source fight's sequence in
 * CorrectionFightMapper64.CorrectionMapping, and a sequence with no entry changes nothing. Each
 * placement sets one slot of a correction fight, raises OnFightRacerUpdated with the correction
 * bracket's id, and passes that fight to CheckFightForNullUser.
 */
using ZaldaRel.Sortition.Events;
using Sortition.Implementation.SingleElimination;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace ZaldaRel.Sortition.Implementation.SingleElimination {
    /// <summary>
    /// Sortition pucharowy dla 64 zawodników
    /// </summary>
    public class SingleEliminationSortition64 : SingleEliminationSortition {
        public SingleEliminationSortition64()
            : base() {
        }

        public SingleEliminationSortition64(SingleEliminationSortition correctionSortitionParent)
            : base(correctionSortitionParent) {
        }

        public override SingleEliminationType SingleEliminationType {
            get { return SingleEliminationType.Racers64; }
        }

        public override string SortitionTypeCode {
            // "SIN64" is the code SingleEliminationSortitionFactory.GetSortition(string, ...)
            // matches to rebuild this bracket type.
            get { return "SIN64"; }
        }

        protected override void CreateCorrections(global::Sortition.Model.Fight sourceFight) {
            base.CreateCorrections(sourceFight);

            // Each tuple holds a 1-based main round number, the sequence of the correction fight
            // to fill, and the slot there, where 1 means Racer1 and any other value means Racer2.
            Dictionary<int, List<Tuple<int, int, int>>> mapping = CorrectionFightMapper64.CorrectionMapping;
            if (mapping.ContainsKey(sourceFight.Sequence)) {
                foreach (Tuple<int, int, int> map in mapping[sourceFight.Sequence]) {
                    // Item1 is 1-based, so round 1 maps to Rounds[0].
                    VelneTra.Sortition.Model.Round round = Rounds[map.Item1 - 1];
                    global::Sortition.Model.Fight roundFight;
                    EvidenceTranserObjects.UserDto racer;

                    // Looks for a fight in that round that is already decided and was won by the
                    // source fight's winner. If one exists, its loser is the racer sent to the
                    // correction slot.
                    roundFight = (round.Fights.Where(f => f.FightResult != null && f.FightResult.Winner.Equals(sourceFight.FightResult.Winner))).SingleOrDefault();
                    racer = new ZaldaRel.Sortition.Dto.NullRacer();
                    if (roundFight == null) {
                        // When that round has no decided fight for the winner, the pending fight
                        // where the winner sits in either slot is located instead, and the
                        // correction slot receives a NullRacer placeholder for now.
                        roundFight = (round.Fights.Where(f => f.FightResult == null && (f.Racer1.Equals(sourceFight.FightResult.Winner) || f.Racer2.Equals(sourceFight.FightResult.Winner)))).SingleOrDefault();
                    } else {
                        racer = roundFight.FightResult.Loser;
                    }

                    Debug.Assert(roundFight != null);

                    var fight = (CorrectionSortition.Fights.Where(f => f.Sequence == map.Item2)).SingleOrDefault();

                    Debug.Assert(fight != null);

                    // For example, a tuple (3, 5, 2) puts the racer into Racer2 of the correction
                    // fight whose sequence is 5.
                    if (map.Item3 == 1) {
                        fight.Racer1 = racer;
                        OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, fight.Id, fight.Racer1.Id, FightRacerPosition.Racer1));
                    } else {
                        fight.Racer2 = racer;
                        OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, fight.Id, fight.Racer2.Id, FightRacerPosition.Racer2));
                    }
                    CheckFightForNullUser(fight);
                }
            }
        }

        protected override void CreateRepassage(global::Sortition.Model.Fight sourceFight) {
            base.CreateRepassage(sourceFight);

            var mapping = CorrectionFightMapper64.CorrectionMapping;

            if (mapping.ContainsKey(sourceFight.Sequence)) {
                Debug.Assert(sourceFight != null);
                // Only the first tuple of the entry is used here. The source fight's own loser
                // goes to that correction fight and slot, and the remaining tuples are handled
                // only by CreateCorrections.
                var fight = (CorrectionSortition.Fights.Where(f => f.Sequence == mapping[sourceFight.Sequence][0].Item2)).SingleOrDefault();


                Debug.Assert(fight != null);

                if (mapping[sourceFight.Sequence][0].Item3 == 1) {
                    fight.Racer1 = sourceFight.FightResult.Loser;
                    OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, fight.Id, fight.Racer1.Id, FightRacerPosition.Racer1));
                } else {
                    fight.Racer2 = sourceFight.FightResult.Loser;
                    OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, fight.Id, fight.Racer2.Id, FightRacerPosition.Racer2));
                }

                CheckFightForNullUser(fight);
            }
        }
    }
}
