/*
 * Lays out a sixteen-entry single elimination bracket of four rounds with 8, 4, 2 and 1 fights.
 * GetSortitionTemplate picks the fight numbers of rounds 3 and 4 from the repasage mode taken in
 * by either constructor. In Repasage mode it also attaches a second bracket from
 * CreateCorrectionSortition, built from the numbers the main bracket skips. When the inherited
 * createGroups flag is set, CreateGroups then files the opening fights into groups A to D, which
 * needs all rounds added first.
 */
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation.SingleElimination.Dto;
using ZaldaRel.Sortition.Model;
using Sortition.Implementation.SingleElimination;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Templates
{
    public class SingleElimination16Template : SingleEliminationTemplate
    {
        /// <summary>
        /// Adds no mode check of its own; GetSortitionTemplate throws for a mode that is neither
        /// NoRepasage nor Repasage.
        /// </summary>
        public SingleElimination16Template(SingleEliminationRepasage repasage)
            : base(repasage)
        {
        }

        public SingleElimination16Template(SingleEliminationJsonDto jsonContent) : base(jsonContent)
        {
        }

        public override global::Sortition.Implementation.SingleElimination.SingleEliminationSortition GetSortitionTemplate()
        {
            SingleEliminationSortition16 sortition = new SingleEliminationSortition16();

            // Stores the mode on the result before anything else; the four-entry template leaves
            // this unset.
            sortition.RepassageType = this.repasageMode;
            FillDropLabels(sortition);

            // Round 1 (16th)
            Round round1 = new Round(1);
            // Across these eight fights each number from 1 to 16 appears once in the last two
            // arguments, and each pair differs by 8; for example, fight 2 pairs 5 with 13. The
            // first arguments 1 to 8 are the values CreateGroups matches against Sequence.
            round1.Fights.Add(CreateFight(1, 1, 9));
            round1.Fights.Add(CreateFight(2, 5, 13));
            round1.Fights.Add(CreateFight(3, 3, 11));
            round1.Fights.Add(CreateFight(4, 7, 15));
            round1.Fights.Add(CreateFight(5, 2, 10));
            round1.Fights.Add(CreateFight(6, 6, 14));
            round1.Fights.Add(CreateFight(7, 4, 12));
            round1.Fights.Add(CreateFight(8, 8, 16));

            sortition.Rounds.Add(round1);

            // Round 2 (Eighth)
            Round round2 = new Round(2);
            // Later fights pass only a number, continuing at 9 so no two fights share one.
            round2.Fights.Add(CreateFight(9));
            round2.Fights.Add(CreateFight(10));
            round2.Fights.Add(CreateFight(11));
            round2.Fights.Add(CreateFight(12));

            sortition.Rounds.Add(round2);

            // Round 3 (Quarter)
            Round round3 = new Round(3);

            // Round 4 (Semi final)
            Round round4 = new Round(4);

            // Rounds 3 and 4 are filled by mode. NoRepasage numbers the main bracket 1 to 15 in a
            // row (8+4+2+1). Repasage leaves 13 to 16 and 19 to 22 for the correction bracket, so
            // these rounds use 17, 18 and 23, and both brackets together use each number from 1 to
            // 23 once.
            if (repasageMode == SingleEliminationRepasage.NoRepasage)
            {
                round3.Fights.Add(CreateFight(13));
                round3.Fights.Add(CreateFight(14));

                round4.Fights.Add(CreateFight(15));
            }
            else if (repasageMode == SingleEliminationRepasage.Repasage)
            {
                round3.Fights.Add(CreateFight(17));
                round3.Fights.Add(CreateFight(18));

                round4.Fights.Add(CreateFight(23));
            } 
            else 
            {
                // Thrown before rounds 3 and 4 are added, so no half-built sortition is returned.
                throw new BadSortitionConfigurationException("Unknown repassage type!");
            }

            sortition.Rounds.Add(round3);
            sortition.Rounds.Add(round4);

            if (repasageMode == SingleEliminationRepasage.Repasage)
            {
                // Built after all four main rounds are in Rounds, with the main sortition passed
                // as its parent.
                sortition.CorrectionSortition = CreateCorrectionSortition(sortition);
            }

            if (createGroups)
            {
                CreateGroups(sortition);
            }

            return sortition;
        }

        /// <summary>
        /// Builds an eight-entry bracket from the numbers the main bracket skips in Repasage mode:
        /// 13 to 16, then 19 and 20, then 21 and 22, in rounds of 4, 2 and 2 fights.
        /// </summary>
        private global::Sortition.Implementation.SingleElimination.SingleEliminationSortition CreateCorrectionSortition(global::Sortition.Implementation.SingleElimination.SingleEliminationSortition correctionSortitionParent)
        {
            SingleEliminationSortition8 sortition = new SingleEliminationSortition8(correctionSortitionParent);

            // First round
            Round round1 = new Round(1);
            round1.Fights.Add(CreateFight(13));
            round1.Fights.Add(CreateFight(14));
            round1.Fights.Add(CreateFight(15));
            round1.Fights.Add(CreateFight(16));

            sortition.Rounds.Add(round1);

            // Second round
            Round round2 = new Round(2);
            round2.Fights.Add(CreateFight(19));
            round2.Fights.Add(CreateFight(20));

            sortition.Rounds.Add(round2);

            // Quarter final
            Round round3 = new Round(3);
            round3.Fights.Add(CreateFight(21));
            round3.Fights.Add(CreateFight(22));

            sortition.Rounds.Add(round3);

            return sortition;
        }

        /// <summary>
        /// Only subgroups are added here, so Groups must already hold keys A to D. Each opening
        /// fight with Sequence 1 to 8 goes into one subgroup and into its parent group, giving A
        /// sequences 1 and 2, B 3 and 4, C 5 and 6, and D 7 and 8.
        /// </summary>
        private void CreateGroups(global::Sortition.Implementation.SingleElimination.SingleEliminationSortition sortition)
        {
            // Create 2 subgroups per group
            sortition.Groups["A"].Subgroups.Add("A1", new FightGroup("A1"));
            sortition.Groups["A"].Subgroups.Add("A2", new FightGroup("A2"));

            sortition.Groups["B"].Subgroups.Add("B1", new FightGroup("B1"));
            sortition.Groups["B"].Subgroups.Add("B2", new FightGroup("B2"));

            sortition.Groups["C"].Subgroups.Add("C1", new FightGroup("C1"));
            sortition.Groups["C"].Subgroups.Add("C2", new FightGroup("C2"));

            sortition.Groups["D"].Subgroups.Add("D1", new FightGroup("D1"));
            sortition.Groups["D"].Subgroups.Add("D2", new FightGroup("D2"));

            foreach(global::Sortition.Model.Fight fight in sortition.Fights)
            {
                // Sequences outside 1 to 8 match no case and join no group. For example, Sequence
                // 5, the fight made by CreateFight(5, 2, 10), lands in C1 and C.
                switch(fight.Sequence)
                {
                    case 1:
                        {
                            sortition.Groups["A"].Subgroups["A1"].Fights.Add(fight);
                            sortition.Groups["A"].Fights.Add(fight);

                            break;
                        }
                    case 2:
                        {
                            sortition.Groups["A"].Subgroups["A2"].Fights.Add(fight);
                            sortition.Groups["A"].Fights.Add(fight);

                            break;
                        }
                    case 3:
                        {
                            sortition.Groups["B"].Subgroups["B1"].Fights.Add(fight);
                            sortition.Groups["B"].Fights.Add(fight);

                            break;
                        }
                    case 4:
                        {
                            sortition.Groups["B"].Subgroups["B2"].Fights.Add(fight);
                            sortition.Groups["B"].Fights.Add(fight);

                            break;
                        }
                    case 5:
                        {
                            sortition.Groups["C"].Subgroups["C1"].Fights.Add(fight);
                            sortition.Groups["C"].Fights.Add(fight);

                            break;
                        }
                    case 6:
                        {
                            sortition.Groups["C"].Subgroups["C2"].Fights.Add(fight);
                            sortition.Groups["C"].Fights.Add(fight);

                            break;
                        }

                    case 7:
                        {
                            sortition.Groups["D"].Subgroups["D1"].Fights.Add(fight);
                            sortition.Groups["D"].Fights.Add(fight);

                            break;
                        }
                    case 8:
                        {
                            sortition.Groups["D"].Subgroups["D2"].Fights.Add(fight);
                            sortition.Groups["D"].Fights.Add(fight);

                            break;
                        }
                }
            }
        }
    }
}
