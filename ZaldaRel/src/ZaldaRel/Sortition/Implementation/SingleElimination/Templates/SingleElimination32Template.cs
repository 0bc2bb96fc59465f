/*
 * Lays out a thirty-two-entry single elimination bracket of five rounds with 16, 8, 4, 2 and 1
 * fights, following the same steps as the sixteen-entry template one round deeper.
 * GetSortitionTemplate fills the first three rounds the same way in every mode, then numbers
 * rounds 4 and 5 by the repasage mode. In Repasage mode CreateCorrectionSortition adds a
 * sixteen-entry second bracket made of the skipped numbers. With the inherited createGroups flag
 * set, CreateGroups finally spreads the sixteen opening fights over three nested group levels.
 */
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation.SingleElimination.Dto;
using ZaldaRel.Sortition.Model;
using Sortition.Implementation.SingleElimination;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Templates
{
    /// <summary>
    /// Supplies only the round and group layout; CreateFight, FillDropLabels, repasageMode and
    /// createGroups are not declared in this class.
    /// </summary>
    public class SingleElimination32Template : SingleEliminationTemplate
    {
        /// <summary>
        /// No mode check here; an unknown mode surfaces as an exception from GetSortitionTemplate.
        /// </summary>
        public SingleElimination32Template(SingleEliminationRepasage repasage)
            : base(repasage)
        {
        }

        public SingleElimination32Template(SingleEliminationJsonDto jsonContent) : base(jsonContent)
        {
        }

        /// <summary>
        /// Each call builds a new SingleEliminationSortition32 and returns it as the base sortition
        /// type.
        /// </summary>
        public override global::Sortition.Implementation.SingleElimination.SingleEliminationSortition GetSortitionTemplate()
        {
            SingleEliminationSortition32 sortition = new SingleEliminationSortition32();

            // The mode is copied onto the result first, ahead of drop labels and rounds.
            sortition.RepassageType = this.repasageMode;
            FillDropLabels(sortition);

            // Round 1 (32th)
            Round round1 = new Round(1);
            // Each number from 1 to 32 appears once in the last two arguments of these sixteen
            // fights, and every pair differs by 16; for example, fight 9 pairs 2 with 18. The
            // first arguments 1 to 16 are the Sequence values CreateGroups switches on.
            round1.Fights.Add(CreateFight(1, 1, 17));
            round1.Fights.Add(CreateFight(2, 9, 25));
            round1.Fights.Add(CreateFight(3, 5, 21));
            round1.Fights.Add(CreateFight(4, 13, 29));
            round1.Fights.Add(CreateFight(5, 3, 19));
            round1.Fights.Add(CreateFight(6, 11, 27));
            round1.Fights.Add(CreateFight(7, 7, 23));
            round1.Fights.Add(CreateFight(8, 15, 31));
            round1.Fights.Add(CreateFight(9, 2, 18));
            round1.Fights.Add(CreateFight(10, 10, 26));
            round1.Fights.Add(CreateFight(11, 6, 22));
            round1.Fights.Add(CreateFight(12, 14, 30));
            round1.Fights.Add(CreateFight(13, 4, 20));
            round1.Fights.Add(CreateFight(14, 12, 28));
            round1.Fights.Add(CreateFight(15, 8, 24));
            round1.Fights.Add(CreateFight(16, 16, 32));

            sortition.Rounds.Add(round1);

            // Round 2 (16th)
            Round round2 = new Round(2);
            // Round 2 holds eight unpaired fights, 17 to 24, continuing the count from round 1.
            round2.Fights.Add(CreateFight(17));
            round2.Fights.Add(CreateFight(18));
            round2.Fights.Add(CreateFight(19));
            round2.Fights.Add(CreateFight(20));
            round2.Fights.Add(CreateFight(21));
            round2.Fights.Add(CreateFight(22));
            round2.Fights.Add(CreateFight(23));
            round2.Fights.Add(CreateFight(24));


            sortition.Rounds.Add(round2);

            // Round 3 (Eighth)
            Round round3 = new Round(3);
            // Round 3 takes 25 to 28; these numbers are the same in both modes, unlike those of
            // rounds 4 and 5.
            round3.Fights.Add(CreateFight(25));
            round3.Fights.Add(CreateFight(26));
            round3.Fights.Add(CreateFight(27));
            round3.Fights.Add(CreateFight(28));

            sortition.Rounds.Add(round3);

            // Round 4 (Quarter)
            Round round4 = new Round(4);

            // Round 5 (Semi final)
            Round round5 = new Round(5);

            // NoRepasage numbers the main bracket 1 to 31 in a row (16+8+4+2+1). Repasage reserves
            // 29 to 36 and 39 to 42 for the correction bracket, so rounds 4 and 5 use 37, 38 and
            // 43, and the two brackets together use each number from 1 to 43 once.
            if (repasageMode == SingleEliminationRepasage.NoRepasage)
            {
                round4.Fights.Add(CreateFight(29));
                round4.Fights.Add(CreateFight(30));

                round5.Fights.Add(CreateFight(31));
            }
            else if (repasageMode == SingleEliminationRepasage.Repasage)
            {
                round4.Fights.Add(CreateFight(37));
                round4.Fights.Add(CreateFight(38));

                round5.Fights.Add(CreateFight(43));
            }
            else
            {
                // Any other mode value ends the build here, before rounds 4 and 5 are added.
                throw new BadSortitionConfigurationException("Unknown repassage type!");
            }

            sortition.Rounds.Add(round4);
            sortition.Rounds.Add(round5);

            if (repasageMode == SingleEliminationRepasage.Repasage)
            {
                // Created only after all five main rounds are added, with the main sortition as
                // its parent.
                sortition.CorrectionSortition = CreateCorrectionSortition(sortition);
            }

            if (createGroups)
            {
                // Group filling is the last step before return, after every round and any
                // correction bracket is attached.
                CreateGroups(sortition);
            }

            return sortition;
        }

        /// <summary>
        /// Builds a sixteen-entry bracket from the twelve numbers the main bracket skips in
        /// Repasage mode, in four rounds of 4, 4, 2 and 2 fights: 29 to 32, 33 to 36, 39 and 40,
        /// then 41 and 42. Its numbers stop at 42, one below the 43 used by the main round 5.
        /// </summary>
        private global::Sortition.Implementation.SingleElimination.SingleEliminationSortition CreateCorrectionSortition(global::Sortition.Implementation.SingleElimination.SingleEliminationSortition correctionSortitionParent)
        {
            SingleEliminationSortition16 sortition = new SingleEliminationSortition16(correctionSortitionParent);

            // First round
            Round round1 = new Round(1);
            round1.Fights.Add(CreateFight(29));
            round1.Fights.Add(CreateFight(30));
            round1.Fights.Add(CreateFight(31));
            round1.Fights.Add(CreateFight(32));

            sortition.Rounds.Add(round1);

            // Second round
            Round round2 = new Round(2);
            // The second round keeps four fights instead of halving to two, so this bracket has
            // two rounds of four.
            round2.Fights.Add(CreateFight(33));
            round2.Fights.Add(CreateFight(34));
            round2.Fights.Add(CreateFight(35));
            round2.Fights.Add(CreateFight(36));

            sortition.Rounds.Add(round2);

            // Quarter final
            Round round3 = new Round(3);
            // 39 and 40 come right after 37 and 38, the main round 4 fights, in the numbering.
            round3.Fights.Add(CreateFight(39));
            round3.Fights.Add(CreateFight(40));

            sortition.Rounds.Add(round3);

            // Semi final
            Round round4 = new Round(4);
            // The last correction round has two fights, not one.
            round4.Fights.Add(CreateFight(41));
            round4.Fights.Add(CreateFight(42));

            sortition.Rounds.Add(round4);

            return sortition;
        }

        /// <summary>
        /// Builds a three-level tree: groups A to D, which Groups must already hold since only
        /// subgroups are added, each split into two subgroups such as A1 and A2, and each of those
        /// split again into two such as A1-1 and A1-2. The inner level is added through the
        /// subgroups just created, so its lines must follow the first level. Every opening fight
        /// with Sequence 1 to 16 is then added to one innermost subgroup and to both levels above
        /// it, so it appears in three lists.
        /// </summary>
        private void CreateGroups(global::Sortition.Implementation.SingleElimination.SingleEliminationSortition sortition)
        {
            // Main groups
            sortition.Groups["A"].Subgroups.Add("A1", new FightGroup("A1"));
            sortition.Groups["A"].Subgroups.Add("A2", new FightGroup("A2"));

            sortition.Groups["B"].Subgroups.Add("B1", new FightGroup("B1"));
            sortition.Groups["B"].Subgroups.Add("B2", new FightGroup("B2"));

            sortition.Groups["C"].Subgroups.Add("C1", new FightGroup("C1"));
            sortition.Groups["C"].Subgroups.Add("C2", new FightGroup("C2"));

            sortition.Groups["D"].Subgroups.Add("D1", new FightGroup("D1"));
            sortition.Groups["D"].Subgroups.Add("D2", new FightGroup("D2"));

            // Subgroups
            sortition.Groups["A"].Subgroups["A1"].Subgroups.Add("A1-1", new FightGroup("A1-1"));
            sortition.Groups["A"].Subgroups["A1"].Subgroups.Add("A1-2", new FightGroup("A1-2"));

            sortition.Groups["A"].Subgroups["A2"].Subgroups.Add("A2-1", new FightGroup("A2-1"));
            sortition.Groups["A"].Subgroups["A2"].Subgroups.Add("A2-2", new FightGroup("A2-2"));

            sortition.Groups["B"].Subgroups["B1"].Subgroups.Add("B1-1", new FightGroup("B1-1"));
            sortition.Groups["B"].Subgroups["B1"].Subgroups.Add("B1-2", new FightGroup("B1-2"));

            sortition.Groups["B"].Subgroups["B2"].Subgroups.Add("B2-1", new FightGroup("B2-1"));
            sortition.Groups["B"].Subgroups["B2"].Subgroups.Add("B2-2", new FightGroup("B2-2"));

            sortition.Groups["C"].Subgroups["C1"].Subgroups.Add("C1-1", new FightGroup("C1-1"));
            sortition.Groups["C"].Subgroups["C1"].Subgroups.Add("C1-2", new FightGroup("C1-2"));

            sortition.Groups["C"].Subgroups["C2"].Subgroups.Add("C2-1", new FightGroup("C2-1"));
            sortition.Groups["C"].Subgroups["C2"].Subgroups.Add("C2-2", new FightGroup("C2-2"));

            sortition.Groups["D"].Subgroups["D1"].Subgroups.Add("D1-1", new FightGroup("D1-1"));
            sortition.Groups["D"].Subgroups["D1"].Subgroups.Add("D1-2", new FightGroup("D1-2"));

            sortition.Groups["D"].Subgroups["D2"].Subgroups.Add("D2-1", new FightGroup("D2-1"));
            sortition.Groups["D"].Subgroups["D2"].Subgroups.Add("D2-2", new FightGroup("D2-2"));

            foreach (global::Sortition.Model.Fight fight in sortition.Fights)
            {
                // Blocks of four sequences map to one top group: 1 to 4 to A, 5 to 8 to B, 9 to 12
                // to C, and 13 to 16 to D, with each pair inside a block sharing a middle
                // subgroup. For example, Sequence 10, the fight made by CreateFight(10, 10, 26),
                // goes to C1-2, C1 and C. Any other sequence matches no case and joins no group.
                switch (fight.Sequence)
                {
                    case 1:
                        {
                            sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-1"].Fights.Add(fight);
                            sortition.Groups["A"].Subgroups["A1"].Fights.Add(fight);
                            sortition.Groups["A"].Fights.Add(fight);

                            break;
                        }

                    case 2:
                        {
                            sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-2"].Fights.Add(fight);
                            sortition.Groups["A"].Subgroups["A1"].Fights.Add(fight);
                            sortition.Groups["A"].Fights.Add(fight);

                            break;
                        }

                    case 3:
                        {
                            sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-1"].Fights.Add(fight);
                            sortition.Groups["A"].Subgroups["A2"].Fights.Add(fight);
                            sortition.Groups["A"].Fights.Add(fight);

                            break;
                        }

                    case 4:
                        {
                            sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-2"].Fights.Add(fight);
                            sortition.Groups["A"].Subgroups["A2"].Fights.Add(fight);
                            sortition.Groups["A"].Fights.Add(fight);

                            break;
                        }
                    // From here the same pattern repeats for B; only the group letters change from
                    // the A cases above.
                    case 5:
                        {
                            sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-1"].Fights.Add(fight);
                            sortition.Groups["B"].Subgroups["B1"].Fights.Add(fight);
                            sortition.Groups["B"].Fights.Add(fight);

                            break;
                        }

                    case 6:
                        {
                            sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-2"].Fights.Add(fight);
                            sortition.Groups["B"].Subgroups["B1"].Fights.Add(fight);
                            sortition.Groups["B"].Fights.Add(fight);

                            break;
                        }

                    case 7:
                        {
                            sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-1"].Fights.Add(fight);
                            sortition.Groups["B"].Subgroups["B2"].Fights.Add(fight);
                            sortition.Groups["B"].Fights.Add(fight);

                            break;
                        }

                    case 8:
                        {
                            sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-2"].Fights.Add(fight);
                            sortition.Groups["B"].Subgroups["B2"].Fights.Add(fight);
                            sortition.Groups["B"].Fights.Add(fight);

                            break;
                        }

                    case 9:
                        {
                            sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-1"].Fights.Add(fight);
                            sortition.Groups["C"].Subgroups["C1"].Fights.Add(fight);
                            sortition.Groups["C"].Fights.Add(fight);

                            break;
                        }

                    case 10:
                        {
                            sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-2"].Fights.Add(fight);
                            sortition.Groups["C"].Subgroups["C1"].Fights.Add(fight);
                            sortition.Groups["C"].Fights.Add(fight);

                            break;
                        }

                    case 11:
                        {
                            sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-1"].Fights.Add(fight);
                            sortition.Groups["C"].Subgroups["C2"].Fights.Add(fight);
                            sortition.Groups["C"].Fights.Add(fight);

                            break;
                        }

                    case 12:
                        {
                            sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-2"].Fights.Add(fight);
                            sortition.Groups["C"].Subgroups["C2"].Fights.Add(fight);
                            sortition.Groups["C"].Fights.Add(fight);

                            break;
                        }

                    case 13:
                        {
                            sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-1"].Fights.Add(fight);
                            sortition.Groups["D"].Subgroups["D1"].Fights.Add(fight);
                            sortition.Groups["D"].Fights.Add(fight);

                            break;
                        }

                    case 14:
                        {
                            sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-2"].Fights.Add(fight);
                            sortition.Groups["D"].Subgroups["D1"].Fights.Add(fight);
                            sortition.Groups["D"].Fights.Add(fight);

                            break;
                        }

                    case 15:
                        {
                            sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-1"].Fights.Add(fight);
                            sortition.Groups["D"].Subgroups["D2"].Fights.Add(fight);
                            sortition.Groups["D"].Fights.Add(fight);

                            break;
                        }

                    // Sequence 16, the fight pairing 16 with 32, is the last one filed and lands
                    // in D2-2, D2 and D.
                    case 16:
                        {
                            sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-2"].Fights.Add(fight);
                            sortition.Groups["D"].Subgroups["D2"].Fights.Add(fight);
                            sortition.Groups["D"].Fights.Add(fight);

                            break;
                        }
                }
            }
        }
    }
}
