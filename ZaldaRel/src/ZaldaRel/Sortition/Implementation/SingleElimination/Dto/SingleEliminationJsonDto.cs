/*
 * Serializable snapshot of a single elimination sortition, holding its fights, drop label list and
 * repassage type; the constructor never sets DropLabels.
 */
using System.Collections.Generic;
using System.Linq;
using Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Dto
{
    [System.Serializable]
    public class SingleEliminationJsonDto
    {
        public IList<global::Sortition.Model.Fight> Fights { get; set; }
        public DropLabelCollection DropLabels { get; set; }
        public IList<DropLabelInfo> DropLabelsList { get; set; }
        public SingleEliminationRepasage RepassageType { get; set; }

        public SingleEliminationJsonDto(global::Sortition.Implementation.SingleElimination.SingleEliminationSortition sortition)
        {
            Fights = sortition.Fights;
            DropLabelsList = sortition.DropLabelsList;
            RepassageType = sortition.RepassageType;
            
            // With repassage and a correction sortition, the correction fights are appended;
            // Concat with ToList makes a new list, so the sortition's own Fights list is
            // unchanged.
            if(sortition.RepassageType != SingleEliminationRepasage.NoRepasage)
            {
                if(sortition.CorrectionSortition != null)
                {
                    Fights = Fights.Concat(sortition.CorrectionSortition.Fights).ToList();
                }
            }
        }

        /// <summary>
        /// Leaves every property unset.
        /// </summary>
        public SingleEliminationJsonDto()
        {
        }
    }
}
