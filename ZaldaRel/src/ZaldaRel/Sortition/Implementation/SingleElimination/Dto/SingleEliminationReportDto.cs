/*
 * Holds one single elimination sortition in a settable property and adds nothing else.
 */
using Sortition.Implementation.SingleElimination;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Dto
{
    public class SingleEliminationReportDto
    {
        public SingleEliminationSortition Sortition { get; set; }
    }
}
