/*
 * Builds the fixed bracket layout for a 64-slot single-elimination sortition. The main table has
 * six rounds whose fight counts halve from 32 down to 1. A correction table is attached when the
 * repassage mode is Repasage, and an optional four-level tree of fight groups is laid over the 32
 * first-round fights. GetSortitionTemplate drives the whole build: it calls the inherited
 * FillDropLabels, then CreateCorrectionSortition and CreateGroups in that order, each working on
 * the same result object. The choices come from the inherited fields repasageMode and
 * createGroups, and the constructors only forward their argument to the base class.
 */
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation.SingleElimination.Dto;
using ZaldaRel.Sortition.Model;
using VelneTra.Sortition.Model;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Templates
{
    /// <summary>
    /// All state this class reads (repasageMode, createGroups) and all helpers it calls
    /// (CreateFight, FillDropLabels) are inherited, so it only decides which fight numbers exist,
    /// in which round, and how they nest into groups.
    /// </summary>
    public class SingleElimination64Template : SingleEliminationTemplate
    {
        /// <summary>
        /// Forwards the repassage mode unchanged to the base constructor; no check of the value
        /// happens in this class until GetSortitionTemplate reaches its switch.
        /// </summary>
        public SingleElimination64Template(SingleEliminationRepasage repasage)
            : base(repasage)
        {
        }

        /// <summary>
        /// Leaves reading the JSON DTO entirely to the base constructor; the layout built later
        /// still follows whatever repasageMode and createGroups end up holding.
        /// </summary>
        public SingleElimination64Template(SingleEliminationJsonDto jsonContent)
            : base(jsonContent)
        {
        }

        /// <summary>
        /// A new result object is built on every call, so results never share rounds or groups. The
        /// steps run in a fixed order: repassage type and drop labels, main rounds 1 to 4, the
        /// mode-dependent rounds 5 and 6, the correction table, and then groups, which CreateGroups
        /// forms by reading sortition.Fights after all rounds are added.
        /// </summary>
        public override global::Sortition.Implementation.SingleElimination.SingleEliminationSortition GetSortitionTemplate()
        {
            // The concrete 64 type goes back through the base return type; the top group keys A to
            // D that CreateGroups reads must already exist on this object, since nothing in this
            // class adds them.
            SingleEliminationSortition64 result = new SingleEliminationSortition64();

            //Set sortition's repassage type
            result.RepassageType = this.repasageMode;

            //Set sortition's drop labels
            FillDropLabels(result);

            //Main table
            Round round1 = new Round(1);
            // Round 1 pairs each first value with that value plus 32. The first values are the
            // 5-bit bit-reversal of (fight number minus one), plus one. Example: fight 4 gives 3 =
            // 00011, reversed 11000 = 24, so 25 is paired with 57; fight 2 gives 00001, reversed
            // 10000 = 16, so 17 is paired with 49.
            round1.Fights.Add(CreateFight(1, 1, 33));
            round1.Fights.Add(CreateFight(2, 17, 49));
            round1.Fights.Add(CreateFight(3, 9, 41));
            round1.Fights.Add(CreateFight(4, 25, 57));
            round1.Fights.Add(CreateFight(5, 5, 37));
            round1.Fights.Add(CreateFight(6, 21, 53));
            round1.Fights.Add(CreateFight(7, 13, 45));
            round1.Fights.Add(CreateFight(8, 29, 61));
            round1.Fights.Add(CreateFight(9, 3, 35));
            round1.Fights.Add(CreateFight(10, 19, 51));
            round1.Fights.Add(CreateFight(11, 11, 43));
            round1.Fights.Add(CreateFight(12, 27, 59));
            round1.Fights.Add(CreateFight(13, 7, 39));
            round1.Fights.Add(CreateFight(14, 23, 55));
            round1.Fights.Add(CreateFight(15, 15, 47));
            round1.Fights.Add(CreateFight(16, 31, 63));
            // From fight 17 on the first values turn even: fight 17 gives 16 = 10000, reversed
            // 00001 = 1, so 2 is paired with 34. Fights 1 to 16 therefore use the odd values 1 to
            // 63, and fights 17 to 32 use the even values 2 to 64.
            round1.Fights.Add(CreateFight(17, 2, 34));
            round1.Fights.Add(CreateFight(18, 18, 50));
            round1.Fights.Add(CreateFight(19, 10, 42));
            round1.Fights.Add(CreateFight(20, 26, 58));
            round1.Fights.Add(CreateFight(21, 6, 38));
            round1.Fights.Add(CreateFight(22, 22, 54));
            round1.Fights.Add(CreateFight(23, 14, 46));
            round1.Fights.Add(CreateFight(24, 30, 62));
            round1.Fights.Add(CreateFight(25, 4, 36));
            round1.Fights.Add(CreateFight(26, 20, 52));
            round1.Fights.Add(CreateFight(27, 12, 44));
            round1.Fights.Add(CreateFight(28, 28, 60));
            round1.Fights.Add(CreateFight(29, 8, 40));
            round1.Fights.Add(CreateFight(30, 24, 56));
            round1.Fights.Add(CreateFight(31, 16, 48));
            // The last pair, 32 and 64, closes the set, so the 64 numeric arguments across round 1
            // are exactly 1 to 64 with no repeats.
            round1.Fights.Add(CreateFight(32, 32, 64));
            result.Rounds.Add(round1);

            // Later rounds use the single-argument form of CreateFight with only a sequence
            // number, which keeps counting from 33; the 32 first-round fights halve to 16 here.
            Round round2 = new Round(2);
            round2.Fights.Add(CreateFight(33));
            round2.Fights.Add(CreateFight(34));
            round2.Fights.Add(CreateFight(35));
            round2.Fights.Add(CreateFight(36));
            round2.Fights.Add(CreateFight(37));
            round2.Fights.Add(CreateFight(38));
            round2.Fights.Add(CreateFight(39));
            round2.Fights.Add(CreateFight(40));
            round2.Fights.Add(CreateFight(41));
            round2.Fights.Add(CreateFight(42));
            round2.Fights.Add(CreateFight(43));
            round2.Fights.Add(CreateFight(44));
            round2.Fights.Add(CreateFight(45));
            round2.Fights.Add(CreateFight(46));
            round2.Fights.Add(CreateFight(47));
            round2.Fights.Add(CreateFight(48));
            result.Rounds.Add(round2);

            // Eight fights, sequences 49 to 56, half the width of round 2.
            Round round3 = new Round(3);
            round3.Fights.Add(CreateFight(49));
            round3.Fights.Add(CreateFight(50));
            round3.Fights.Add(CreateFight(51));
            round3.Fights.Add(CreateFight(52));
            round3.Fights.Add(CreateFight(53));
            round3.Fights.Add(CreateFight(54));
            round3.Fights.Add(CreateFight(55));
            round3.Fights.Add(CreateFight(56));
            result.Rounds.Add(round3);

            // Four fights, 57 to 60; the running count of main-table fights is now 32 + 16 + 8 + 4
            // = 60.
            Round round4 = new Round(4);
            round4.Fights.Add(CreateFight(57));
            round4.Fights.Add(CreateFight(58));
            round4.Fights.Add(CreateFight(59));
            round4.Fights.Add(CreateFight(60));
            result.Rounds.Add(round4);

            // Both rounds are created empty up front and filled only by the switch below, since
            // their fight numbers depend on the repassage mode.
            Round round5 = new Round(5);
            Round round6 = new Round(6);

            // Only the two known modes are handled; if the default branch throws, the rounds built
            // so far are discarded with the result.
            switch (repasageMode)
            {
                // Without repassage the numbering simply continues: 61 and 62 in round 5 and 63 in
                // round 6, giving 32 + 16 + 8 + 4 + 2 + 1 = 63 fights in total.
                case SingleEliminationRepasage.NoRepasage:
                    round5.Fights.Add(CreateFight(61));
                    round5.Fights.Add(CreateFight(62));

                    round6.Fights.Add(CreateFight(63));
                    break;

                // With repassage the last main rounds take 73, 74 and 79, the numbers
                // CreateCorrectionSortition leaves free after using 61 to 72 and 75 to 78. The two
                // tables thus share one numbering, 61 to 79, with no gaps or repeats.
                case SingleEliminationRepasage.Repasage:
                    round5.Fights.Add(CreateFight(73));
                    round5.Fights.Add(CreateFight(74));

                    round6.Fights.Add(CreateFight(79));
                    break;

                // Any other enum value, such as one cast from an integer, ends the build with this
                // exception before rounds 5 and 6 or any correction table reach the result.
                default:
                    throw new BadSortitionConfigurationException("Unknown repassage type!");
            }

            // Added after the switch, so the round order in Rounds stays 1 to 6 in both modes, and
            // these adds are reached only for a known mode.
            result.Rounds.Add(round5);
            result.Rounds.Add(round6);

            //Correction table (if applicable)
            if (repasageMode == SingleEliminationRepasage.Repasage)
            {
                // Built only after the main rounds are complete, with the main sortition passed in
                // as its parent; the correction table is held on the result rather than merged
                // into its Rounds.
                result.CorrectionSortition = CreateCorrectionSortition(result);
            }

            //Group fights
            if (createGroups)
            {
                // Grouping is applied to the main result only, so the correction table never gets
                // groups.
                CreateGroups(result);
            }

            // Returned as the base sortition type; a caller that needs the 64-specific type has to
            // cast.
            return result;
        }

        /// <summary>
        /// Lays out the Repasage correction table as a 32-type sortition built from the given
        /// parent, with five rounds of 4, 4, 4, 2 and 2 fights, 16 in all. It only builds and
        /// returns the object; GetSortitionTemplate stores it on the parent. The global:: prefix
        /// picks the root Sortition namespace over ZaldaRel.Sortition, which name lookup inside
        /// this namespace would find first.
        /// </summary>
        private global::Sortition.Implementation.SingleElimination.SingleEliminationSortition CreateCorrectionSortition(global::Sortition.Implementation.SingleElimination.SingleEliminationSortition correctionSortitionParent)
        {
            // The correction table uses the 32 sortition type even though its parent is the 64
            // one.
            SingleEliminationSortition32 correctionSortition = new SingleEliminationSortition32(correctionSortitionParent);

            // Round numbers restart at 1 inside the correction table, whatever the variable name
            // says. Its first round holds fights 61 to 64, numbers that main round 5 uses only
            // without repassage.
            Round round7 = new Round(1);
            round7.Fights.Add(CreateFight(61));
            round7.Fights.Add(CreateFight(62));
            round7.Fights.Add(CreateFight(63));
            round7.Fights.Add(CreateFight(64));
            correctionSortition.Rounds.Add(round7);

            // The second correction round, 65 to 68, keeps the width of four fights instead of
            // halving.
            Round round8 = new Round(2);
            round8.Fights.Add(CreateFight(65));
            round8.Fights.Add(CreateFight(66));
            round8.Fights.Add(CreateFight(67));
            round8.Fights.Add(CreateFight(68));
            correctionSortition.Rounds.Add(round8);

            // The third round, 69 to 72, again has four fights; the numbering then skips 73 and
            // 74, which GetSortitionTemplate puts into main round 5.
            Round round9 = new Round(3);
            round9.Fights.Add(CreateFight(69));
            round9.Fights.Add(CreateFight(70));
            round9.Fights.Add(CreateFight(71));
            round9.Fights.Add(CreateFight(72));
            correctionSortition.Rounds.Add(round9);

            // The fourth round drops to two fights, 75 and 76.
            Round round10 = new Round(4);
            round10.Fights.Add(CreateFight(75));
            round10.Fights.Add(CreateFight(76));
            correctionSortition.Rounds.Add(round10);

            // The fifth round holds 77 and 78; the next number, 79, is the single fight of main
            // round 6, so the last main fight comes after every correction fight in numbering
            // order.
            Round round11 = new Round(5);
            round11.Fights.Add(CreateFight(77));
            round11.Fights.Add(CreateFight(78));
            correctionSortition.Rounds.Add(round11);

            // Returned unattached; GetSortitionTemplate assigns it to CorrectionSortition.
            return correctionSortition;
        }

        /// <summary>
        /// Builds a binary group tree three levels deep under the existing top groups A to D,
        /// giving 4 x 2 x 2 x 2 = 32 leaves, one per first-round fight. It then files each fight
        /// with sequence 1 to 32 into its leaf and into every ancestor, and fights numbered 33 and
        /// above match no case and stay outside every group. Subgroups are added, not replaced, so
        /// the method expects none of these keys to exist yet.
        /// </summary>
        private void CreateGroups(global::Sortition.Implementation.SingleElimination.SingleEliminationSortition sortition)
        {
            // Second level: two subgroups per top group. The top groups are read here, not
            // created, so keys A to D must already be present.
            sortition.Groups["A"].Subgroups.Add("A1", new FightGroup("A1"));
            sortition.Groups["A"].Subgroups.Add("A2", new FightGroup("A2"));
            sortition.Groups["B"].Subgroups.Add("B1", new FightGroup("B1"));
            sortition.Groups["B"].Subgroups.Add("B2", new FightGroup("B2"));
            sortition.Groups["C"].Subgroups.Add("C1", new FightGroup("C1"));
            sortition.Groups["C"].Subgroups.Add("C2", new FightGroup("C2"));
            sortition.Groups["D"].Subgroups.Add("D1", new FightGroup("D1"));
            sortition.Groups["D"].Subgroups.Add("D2", new FightGroup("D2"));

            // Third level under A; each name appends -1 or -2 to its parent's name, and the same
            // pattern repeats for B, C and D below.
            sortition.Groups["A"].Subgroups["A1"].Subgroups.Add("A1-1", new FightGroup("A1-1"));
            sortition.Groups["A"].Subgroups["A1"].Subgroups.Add("A1-2", new FightGroup("A1-2"));
            sortition.Groups["A"].Subgroups["A2"].Subgroups.Add("A2-1", new FightGroup("A2-1"));
            sortition.Groups["A"].Subgroups["A2"].Subgroups.Add("A2-2", new FightGroup("A2-2"));

            // Leaf level under A: eight leaves, each later holding exactly one fight, sequences 1
            // to 8.
            sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-1"].Subgroups.Add("A1-1-1", new FightGroup("A1-1-1"));
            sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-1"].Subgroups.Add("A1-1-2", new FightGroup("A1-1-2"));
            sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-2"].Subgroups.Add("A1-2-1", new FightGroup("A1-2-1"));
            sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-2"].Subgroups.Add("A1-2-2", new FightGroup("A1-2-2"));
            sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-1"].Subgroups.Add("A2-1-1", new FightGroup("A2-1-1"));
            sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-1"].Subgroups.Add("A2-1-2", new FightGroup("A2-1-2"));
            sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-2"].Subgroups.Add("A2-2-1", new FightGroup("A2-2-1"));
            sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-2"].Subgroups.Add("A2-2-2", new FightGroup("A2-2-2"));

            // B gets the same three levels; its leaves will hold sequences 9 to 16.
            sortition.Groups["B"].Subgroups["B1"].Subgroups.Add("B1-1", new FightGroup("B1-1"));
            sortition.Groups["B"].Subgroups["B1"].Subgroups.Add("B1-2", new FightGroup("B1-2"));
            sortition.Groups["B"].Subgroups["B2"].Subgroups.Add("B2-1", new FightGroup("B2-1"));
            sortition.Groups["B"].Subgroups["B2"].Subgroups.Add("B2-2", new FightGroup("B2-2"));

            sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-1"].Subgroups.Add("B1-1-1", new FightGroup("B1-1-1"));
            sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-1"].Subgroups.Add("B1-1-2", new FightGroup("B1-1-2"));
            sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-2"].Subgroups.Add("B1-2-1", new FightGroup("B1-2-1"));
            sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-2"].Subgroups.Add("B1-2-2", new FightGroup("B1-2-2"));
            sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-1"].Subgroups.Add("B2-1-1", new FightGroup("B2-1-1"));
            sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-1"].Subgroups.Add("B2-1-2", new FightGroup("B2-1-2"));
            sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-2"].Subgroups.Add("B2-2-1", new FightGroup("B2-2-1"));
            sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-2"].Subgroups.Add("B2-2-2", new FightGroup("B2-2-2"));

            // C mirrors A and B; its leaves take sequences 17 to 24.
            sortition.Groups["C"].Subgroups["C1"].Subgroups.Add("C1-1", new FightGroup("C1-1"));
            sortition.Groups["C"].Subgroups["C1"].Subgroups.Add("C1-2", new FightGroup("C1-2"));
            sortition.Groups["C"].Subgroups["C2"].Subgroups.Add("C2-1", new FightGroup("C2-1"));
            sortition.Groups["C"].Subgroups["C2"].Subgroups.Add("C2-2", new FightGroup("C2-2"));

            sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-1"].Subgroups.Add("C1-1-1", new FightGroup("C1-1-1"));
            sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-1"].Subgroups.Add("C1-1-2", new FightGroup("C1-1-2"));
            sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-2"].Subgroups.Add("C1-2-1", new FightGroup("C1-2-1"));
            sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-2"].Subgroups.Add("C1-2-2", new FightGroup("C1-2-2"));
            sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-1"].Subgroups.Add("C2-1-1", new FightGroup("C2-1-1"));
            sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-1"].Subgroups.Add("C2-1-2", new FightGroup("C2-1-2"));
            sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-2"].Subgroups.Add("C2-2-1", new FightGroup("C2-2-1"));
            sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-2"].Subgroups.Add("C2-2-2", new FightGroup("C2-2-2"));

            // D mirrors the others; its leaves take sequences 25 to 32.
            sortition.Groups["D"].Subgroups["D1"].Subgroups.Add("D1-1", new FightGroup("D1-1"));
            sortition.Groups["D"].Subgroups["D1"].Subgroups.Add("D1-2", new FightGroup("D1-2"));
            sortition.Groups["D"].Subgroups["D2"].Subgroups.Add("D2-1", new FightGroup("D2-1"));
            sortition.Groups["D"].Subgroups["D2"].Subgroups.Add("D2-2", new FightGroup("D2-2"));

            sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-1"].Subgroups.Add("D1-1-1", new FightGroup("D1-1-1"));
            sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-1"].Subgroups.Add("D1-1-2", new FightGroup("D1-1-2"));
            sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-2"].Subgroups.Add("D1-2-1", new FightGroup("D1-2-1"));
            sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-2"].Subgroups.Add("D1-2-2", new FightGroup("D1-2-2"));
            sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-1"].Subgroups.Add("D2-1-1", new FightGroup("D2-1-1"));
            sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-1"].Subgroups.Add("D2-1-2", new FightGroup("D2-1-2"));
            sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-2"].Subgroups.Add("D2-2-1", new FightGroup("D2-2-1"));
            sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-2"].Subgroups.Add("D2-2-2", new FightGroup("D2-2-2"));

            // Every fight in sortition.Fights is checked, but only sequences 1 to 32 have a case,
            // so each top group ends with 8 fights, each second-level group with 4, each
            // third-level group with 2 and each leaf with 1.
            foreach (global::Sortition.Model.Fight fight in sortition.Fights)
            {
                // The cases follow a fixed formula, with s as the sequence. The top group is A to
                // D for (s - 1) / 8 = 0 to 3, the second level is ((s - 1) / 4) % 2 + 1, the third
                // is ((s - 1) / 2) % 2 + 1 and the leaf is (s - 1) % 2 + 1. Example: s = 14 gives
                // 13 / 8 = 1 for B, 13 / 4 = 3 (odd) for B2, 13 / 2 = 6 (even) for B2-1, and 13
                // (odd) for B2-1-2.
                switch (fight.Sequence)
                {
                    // The fight is added to four lists, from its leaf up to its top group, so
                    // every level holds all fights of the levels below it.
                    case 1:
                        sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-1"].Subgroups["A1-1-1"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-1"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A1"].Fights.Add(fight);
                        sortition.Groups["A"].Fights.Add(fight);
                        break;
                    case 2:
                        sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-1"].Subgroups["A1-1-2"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-1"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A1"].Fights.Add(fight);
                        sortition.Groups["A"].Fights.Add(fight);
                        break;
                    case 3:
                        sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-2"].Subgroups["A1-2-1"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-2"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A1"].Fights.Add(fight);
                        sortition.Groups["A"].Fights.Add(fight);
                        break;
                    case 4:
                        sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-2"].Subgroups["A1-2-2"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A1"].Subgroups["A1-2"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A1"].Fights.Add(fight);
                        sortition.Groups["A"].Fights.Add(fight);
                        break;
                    // Sequence 5 is the first fight in A2, because (5 - 1) / 4 = 1 moves it into
                    // the second half of A.
                    case 5:
                        sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-1"].Subgroups["A2-1-1"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-1"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A2"].Fights.Add(fight);
                        sortition.Groups["A"].Fights.Add(fight);
                        break;
                    case 6:
                        sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-1"].Subgroups["A2-1-2"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-1"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A2"].Fights.Add(fight);
                        sortition.Groups["A"].Fights.Add(fight);
                        break;
                    case 7:
                        sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-2"].Subgroups["A2-2-1"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-2"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A2"].Fights.Add(fight);
                        sortition.Groups["A"].Fights.Add(fight);
                        break;
                    case 8:
                        sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-2"].Subgroups["A2-2-2"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A2"].Subgroups["A2-2"].Fights.Add(fight);
                        sortition.Groups["A"].Subgroups["A2"].Fights.Add(fight);
                        sortition.Groups["A"].Fights.Add(fight);
                        break;
                    // Sequence 9 starts group B, since (9 - 1) / 8 = 1.
                    case 9:
                        sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-1"].Subgroups["B1-1-1"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-1"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B1"].Fights.Add(fight);
                        sortition.Groups["B"].Fights.Add(fight);
                        break;
                    case 10:
                        sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-1"].Subgroups["B1-1-2"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-1"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B1"].Fights.Add(fight);
                        sortition.Groups["B"].Fights.Add(fight);
                        break;
                    case 11:
                        sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-2"].Subgroups["B1-2-1"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-2"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B1"].Fights.Add(fight);
                        sortition.Groups["B"].Fights.Add(fight);
                        break;
                    case 12:
                        sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-2"].Subgroups["B1-2-2"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B1"].Subgroups["B1-2"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B1"].Fights.Add(fight);
                        sortition.Groups["B"].Fights.Add(fight);
                        break;
                    case 13:
                        sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-1"].Subgroups["B2-1-1"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-1"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B2"].Fights.Add(fight);
                        sortition.Groups["B"].Fights.Add(fight);
                        break;
                    case 14:
                        sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-1"].Subgroups["B2-1-2"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-1"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B2"].Fights.Add(fight);
                        sortition.Groups["B"].Fights.Add(fight);
                        break;
                    case 15:
                        sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-2"].Subgroups["B2-2-1"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-2"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B2"].Fights.Add(fight);
                        sortition.Groups["B"].Fights.Add(fight);
                        break;
                    case 16:
                        sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-2"].Subgroups["B2-2-2"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B2"].Subgroups["B2-2"].Fights.Add(fight);
                        sortition.Groups["B"].Subgroups["B2"].Fights.Add(fight);
                        sortition.Groups["B"].Fights.Add(fight);
                        break;
                    // Sequence 17 starts group C, since (17 - 1) / 8 = 2.
                    case 17:
                        sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-1"].Subgroups["C1-1-1"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-1"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C1"].Fights.Add(fight);
                        sortition.Groups["C"].Fights.Add(fight);
                        break;
                    case 18:
                        sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-1"].Subgroups["C1-1-2"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-1"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C1"].Fights.Add(fight);
                        sortition.Groups["C"].Fights.Add(fight);
                        break;
                    case 19:
                        sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-2"].Subgroups["C1-2-1"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-2"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C1"].Fights.Add(fight);
                        sortition.Groups["C"].Fights.Add(fight);
                        break;
                    case 20:
                        sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-2"].Subgroups["C1-2-2"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C1"].Subgroups["C1-2"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C1"].Fights.Add(fight);
                        sortition.Groups["C"].Fights.Add(fight);
                        break;
                    case 21:
                        sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-1"].Subgroups["C2-1-1"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-1"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C2"].Fights.Add(fight);
                        sortition.Groups["C"].Fights.Add(fight);
                        break;
                    case 22:
                        sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-1"].Subgroups["C2-1-2"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-1"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C2"].Fights.Add(fight);
                        sortition.Groups["C"].Fights.Add(fight);
                        break;
                    case 23:
                        sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-2"].Subgroups["C2-2-1"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-2"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C2"].Fights.Add(fight);
                        sortition.Groups["C"].Fights.Add(fight);
                        break;
                    case 24:
                        sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-2"].Subgroups["C2-2-2"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C2"].Subgroups["C2-2"].Fights.Add(fight);
                        sortition.Groups["C"].Subgroups["C2"].Fights.Add(fight);
                        sortition.Groups["C"].Fights.Add(fight);
                        break;
                    // Sequence 25 starts group D, since (25 - 1) / 8 = 3.
                    case 25:
                        sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-1"].Subgroups["D1-1-1"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-1"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D1"].Fights.Add(fight);
                        sortition.Groups["D"].Fights.Add(fight);
                        break;
                    case 26:
                        sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-1"].Subgroups["D1-1-2"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-1"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D1"].Fights.Add(fight);
                        sortition.Groups["D"].Fights.Add(fight);
                        break;
                    case 27:
                        sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-2"].Subgroups["D1-2-1"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-2"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D1"].Fights.Add(fight);
                        sortition.Groups["D"].Fights.Add(fight);
                        break;
                    case 28:
                        sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-2"].Subgroups["D1-2-2"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D1"].Subgroups["D1-2"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D1"].Fights.Add(fight);
                        sortition.Groups["D"].Fights.Add(fight);
                        break;
                    case 29:
                        sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-1"].Subgroups["D2-1-1"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-1"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D2"].Fights.Add(fight);
                        sortition.Groups["D"].Fights.Add(fight);
                        break;
                    case 30:
                        sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-1"].Subgroups["D2-1-2"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-1"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D2"].Fights.Add(fight);
                        sortition.Groups["D"].Fights.Add(fight);
                        break;
                    case 31:
                        sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-2"].Subgroups["D2-2-1"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-2"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D2"].Fights.Add(fight);
                        sortition.Groups["D"].Fights.Add(fight);
                        break;
                    // Sequence 32 is the last one with a case and lands in the last leaf, D2-2-2.
                    // Here 31 / 8 = 3 picks D, and 31 / 4 = 7, 31 / 2 = 15 and 31 are all odd,
                    // choosing the second branch at each lower level.
                    case 32:
                        sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-2"].Subgroups["D2-2-2"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D2"].Subgroups["D2-2"].Fights.Add(fight);
                        sortition.Groups["D"].Subgroups["D2"].Fights.Add(fight);
                        sortition.Groups["D"].Fights.Add(fight);
                        break;
                }
            }
        }
    }
}
