/*
 * Base for bracket templates, with two modes. Built from a repassage value, fights get only their
 * sequence and positions, and groups are requested. Built from a JSON DTO, the repassage comes
 * from the DTO, and every created fight and drop label is restored from it. Subclasses call
 * CreateFight for each fight and FillDropLabels once, and the DTO must contain a fight for every
 * sequence they create.
 */
using System.Linq;
using Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Implementation.SingleElimination.Dto;
using ZaldaRel.Sortition.Model;
using System;
using Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Templates
{
    public abstract class SingleEliminationTemplate
    {
        protected SingleEliminationRepasage repasageMode;
        protected SingleEliminationJsonDto jsonContent;

        public abstract SingleEliminationSortition GetSortitionTemplate();

        protected bool createGroups = false;

        public SingleEliminationTemplate(SingleEliminationRepasage repasage)
        {
            repasageMode = repasage;
            createGroups = true;
        }

        public SingleEliminationTemplate(Dto.SingleEliminationJsonDto jsonContent)
        {
            this.jsonContent = jsonContent;
            repasageMode = jsonContent.RepassageType;
        }

        protected SingleEliminationFight CreateFight(int sequence, int position1, int position2)
        {
            var fight = new SingleEliminationFight()
            {
                Sequence = sequence,
                Position1 = position1,
                Position2 = position2
            };

            FillFightFromJsonDto(fight);

            return fight;
        }

        /// <summary>
        /// Later-round fights start with positions 0 and 0, so they have no fixed position.
        /// </summary>
        protected SingleEliminationFight CreateFight(int sequence)
        {
            var fight = new SingleEliminationFight()
            {
                Sequence = sequence,
                Position1 = 0,
                Position2 = 0
            };

            FillFightFromJsonDto(fight);

            return fight;
        }

        protected void FillFightFromJsonDto(SingleEliminationFight fight)
        {
            if (jsonContent == null)
                return;

            // The first DTO fight with a matching sequence is used; a missing sequence throws
            // rather than leaving the fight empty.
            var jsonFight = jsonContent.Fights.Cast<Fight>().Where(f => f.Sequence == fight.Sequence).FirstOrDefault();

            if(jsonFight == null)
            {
                throw new InvalidOperationException("Json Fight represantation must not be null.");
            }

            fight.Comment = jsonFight.Comment;
            // Racers and result are copied with Copy, and a null result in the DTO leaves the
            // fight's result as it was.
            fight.Racer1 = jsonFight.Racer1 == null ? null : jsonFight.Racer1.Copy();
            fight.Racer2 = jsonFight.Racer2 == null ? null : jsonFight.Racer2.Copy();
            if(jsonFight.FightResult != null)
            {
                fight.FightResult = jsonFight.FightResult.Copy();
            }
        }

        protected void FillDropLabels(SingleEliminationSortition sortition)
        {
            // Labels are added to whatever the sortition already holds; nothing is cleared first.
            if (jsonContent == null || jsonContent.DropLabelsList == null)
                return;

            foreach (var label in jsonContent.DropLabelsList)
            {
                sortition.DropLabels.Add(label);
            }
        }
    }
}
