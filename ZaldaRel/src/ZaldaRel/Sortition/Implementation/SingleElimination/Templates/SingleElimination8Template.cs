/*
 * Builds the fixed fight tree for eight entrants: four first-round fights with set positions, two
 * second-round fights and one last-round fight whose entrants are filled in later. With repassage
 * the last round uses sequence 11, and a correction sortition with sequences 7 to 10 is attached.
 * A repassage value other than the two handled throws. When built from a JSON DTO, every fight
 * takes its racers, comment and result from the DTO fight with the same sequence, and groups are
 * not filled.
 */
using ZaldaRel.Sortition.Model;
using VelneTra.Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Templates
{
    public class SingleElimination8Template : SingleEliminationTemplate
    {
        public SingleElimination8Template(SingleEliminationRepasage repasage)
            : base(repasage)
        {

        }

        public SingleElimination8Template(Dto.SingleEliminationJsonDto jsonContent)
            : base(jsonContent)
        {
        }

        #region SingleEliminationTemplate implementation

        public override global::Sortition.Implementation.SingleElimination.SingleEliminationSortition GetSortitionTemplate()
        {
            var sortition = new SingleEliminationSortition8();
            sortition.RepassageType = repasageMode;
            FillDropLabels(sortition);

            var round1 = new Round(1);
            // These position pairs match keys 1 to 4 of SingleEliminationMapper8.
            round1.Fights.Add(CreateFight(1, 1, 5));
            round1.Fights.Add(CreateFight(2, 3, 7));
            round1.Fights.Add(CreateFight(3, 2, 6));
            round1.Fights.Add(CreateFight(4, 4, 8));
            sortition.Rounds.Add(round1);

            var round2 = new Round(2);
            round2.Fights.Add(CreateFight(5));
            round2.Fights.Add(CreateFight(6));
            sortition.Rounds.Add(round2);

            var round3 = new Round(3);
            if (repasageMode == SingleEliminationRepasage.NoRepasage)
            {
                round3.Fights.Add(CreateFight(7));
            }
            else if (repasageMode == SingleEliminationRepasage.Repasage)
            {
                // Sequence 11 is used because 7 to 10 belong to the correction sortition;
                // sequences must stay unique, since a JSON restore looks fights up by sequence.
                round3.Fights.Add(CreateFight(11));
            }
            else
            {
                throw new ZaldaRel.Sortition.Exceptions.BadSortitionConfigurationException("Unknown repassage type!");
            }
            sortition.Rounds.Add(round3);

            if (repasageMode == SingleEliminationRepasage.Repasage)
            {
                // The correction fights are also filled from the JSON DTO, which carries them
                // because the DTO appends correction fights whenever repassage is set.
                sortition.CorrectionSortition = CreateCorrectionSortition(sortition);
            }

            if (createGroups)
                CreateGroups(sortition);

            return sortition;
        }
        #endregion

        private global::Sortition.Implementation.SingleElimination.SingleEliminationSortition CreateCorrectionSortition(global::Sortition.Implementation.SingleElimination.SingleEliminationSortition correctionSortitionParent)
        {
            var sortition = new SingleEliminationSortition4(correctionSortitionParent);

            //round 1
            var round1 = new Round(1);
            round1.Fights.Add(CreateFight(7));
            round1.Fights.Add(CreateFight(8));
            sortition.Rounds.Add(round1);

            //round 2
            var round2 = new Round(2);
            round2.Fights.Add(CreateFight(9));
            round2.Fights.Add(CreateFight(10));
            sortition.Rounds.Add(round2);
            
            return sortition;
        }

        private void CreateGroups(global::Sortition.Implementation.SingleElimination.SingleEliminationSortition sortition)
        {
            foreach (var fight in sortition.Fights)
            {
                // Only first-round fights 1 to 4 are grouped, one per group; fight 2 (positions 3
                // and 7) goes to B and fight 3 (positions 2 and 6) goes to C.
                switch (fight.Sequence)
                {
                    case 1:
                        sortition.Groups["A"].Fights.Add(fight);
                        break;
                    case 2:
                        sortition.Groups["B"].Fights.Add(fight);
                        break;
                    case 3:
                        sortition.Groups["C"].Fights.Add(fight);
                        break;
                    case 4:
                        sortition.Groups["D"].Fights.Add(fight);
                        break;
                }
            }
        }
    }
}
