/*
 * Builds the final ranking of a single-elimination bracket from fight winners. The winners of the
 * correction bracket's second-to-last round are then appended at the last rank reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Dto;
using ZaldaRel.Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
	public class SingleEliminationResultCalculator : ResultCalculator
	{

		public SingleEliminationResultCalculator(SingleEliminationSortition sortition) : base(sortition)
		{
		}

		public override ResultInfo GetResults()
		{
			SingleEliminationSortition singleEliminationSortition;
			singleEliminationSortition = co as SingleEliminationSortition;
			if (singleEliminationSortition == null)
			{
				throw new InvalidOperationException("Must be a singleEliminationSortition!");
			}
			// Racers who never won a fight do not appear. Points sums WinnerPoints over all wins,
			// while Fights counts only wins with positive WinnerPoints; rows are ordered by
			// Fights, then Points, both descending.
			var results = co.Fights.Where(f => f.FightResult != null).GroupBy(f => f.FightResult.Winner).Select(w => new {Racer = w.Key, Points = w.Sum(r => r.FightResult.WinnerPoints), Fights = w.Count(r => r.FightResult.WinnerPoints > 0)}).ToList().OrderByDescending(n => n.Fights).ThenByDescending(n => n.Points).ToList();
			var winners = new List<EvidenceTranserObjects.WinnerOrderDto>();
			IList<EvidenceTranserObjects.WinnerOrderDto> winnersInfo;
			if (results.Count == 0)
			{
				winnersInfo = winners;
			}
			else
			{
				int order = 1;
				var lastFights = results[0].Fights;
				var lastPoints = results[0].Points;
				foreach (var n in results)
				{
					// Uses dense ranking: rows with equal (Fights, Points) share a rank, and each
					// worse row adds one, e.g. (3,10),(2,8),(2,8),(1,5) get ranks 1,2,2,3.
					// NullRacer rows still advance the rank but are left out of the list.
					if (n.Fights < lastFights || (n.Fights == lastFights && n.Points < lastPoints))
					{
						order++;
					}
					if (!(n.Racer is NullRacer))
					{
						winners.Add(new EvidenceTranserObjects.WinnerOrderDto(order, n.Racer, n.Points));
					}
					lastFights = n.Fights;
					lastPoints = n.Points;
				}
				if (singleEliminationSortition.CorrectionSortition != null && singleEliminationSortition.CorrectionSortition.Rounds.Count > 1)
				{
					// Reads Rounds[Count - 2], e.g. index 1 when there are three rounds. Its
					// winners share the current rank and the last row's points.
					foreach (var fight in singleEliminationSortition.CorrectionSortition.Rounds[singleEliminationSortition.CorrectionSortition.Rounds.Count - 2].Fights)
					{
						if (fight.FightResult != null && !(fight.FightResult.Winner is NullRacer))
						{
							winners.Add(new EvidenceTranserObjects.WinnerOrderDto(order, fight.FightResult.Winner, lastPoints));
						}
					}
				}
				winnersInfo = winners;
			}
			ResultInfo result = new ResultInfo();
			result.Results = winnersInfo;
			return result;
		}
	}
}
