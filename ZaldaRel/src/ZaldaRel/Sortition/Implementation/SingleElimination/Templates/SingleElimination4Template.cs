/*
 * Lays out a four-entry single elimination bracket: two opening fights pairing 1 with 3 and 2 with
 * 4, then fight 3. Unlike the larger templates it sets no RepassageType, attaches no correction
 * bracket and builds no groups.
 */
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation.SingleElimination.Dto;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Templates
{
    public class SingleElimination4Template : SingleEliminationTemplate
    {
        public SingleElimination4Template(SingleEliminationRepasage repasage)
            : base(repasage)
        {
            // Only NoRepasage is accepted from this constructor, checked after the base
            // constructor has run.
            if (repasage != SingleEliminationRepasage.NoRepasage)
            {
                throw new BadSortitionConfigurationException("Cannot use repassage mode for 4 users Single elimination.");
            }
        }

        public SingleElimination4Template(SingleEliminationJsonDto jsonContent): base(jsonContent)
        {
        }
        
        public override global::Sortition.Implementation.SingleElimination.SingleEliminationSortition GetSortitionTemplate()
        {
            SingleEliminationSortition4 sortition = new SingleEliminationSortition4();

            FillDropLabels(sortition);

            // Round 1
            Round round1 = new Round(1);
            round1.Fights.Add(CreateFight(1, 1, 3));
            round1.Fights.Add(CreateFight(2, 2, 4));

            sortition.Rounds.Add(round1);

            // Round 2
            Round round2 = new Round(2);
            // Three fights in all (2+1), numbered 1 to 3.
            round2.Fights.Add(CreateFight(3));

            sortition.Rounds.Add(round2);

            return sortition;
        }

        private void SetRelationships(SingleEliminationSortition4 sortition)
        {
        }
    }
}
