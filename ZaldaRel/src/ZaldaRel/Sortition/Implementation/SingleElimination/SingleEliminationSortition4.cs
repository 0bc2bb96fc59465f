/*
 * Declares the 4-racer single-elimination bracket with type Racers4 and code "SIN04".
 * SeededRacersStrategy skips seeded placement for it, and it adds no correction routing.
 */
using Sortition.Implementation.SingleElimination;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
	public class SingleEliminationSortition4 : SingleEliminationSortition
	{
		public SingleEliminationSortition4(SingleEliminationSortition correctionSortitionParent) : base(correctionSortitionParent)
		{
		}

		public SingleEliminationSortition4()
		{
		}

		public override SingleEliminationType SingleEliminationType
		{
			get
			{
				return SingleEliminationType.Racers4;
			}
		}

		public override string SortitionTypeCode
		{
			get
			{
				return "SIN04";
			}
		}
	}
}
