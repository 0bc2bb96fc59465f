/*
 * Defines the 32-racer single-elimination bracket, with type Racers32 and code "SIN32". It uses
 * the same correction routing as SingleEliminationSortition16, but reads
 * CorrectionFightMapper32.CorrectionMapping, keyed by the decided fight's Sequence.
 * CreateCorrections fills one correction fight per tuple of the entry, while CreateRepassage reads
 * only the first tuple. Tuple fields are (1-based round here, Sequence of the target correction
 * fight, slot: 1 for Racer1, anything else Racer2). Each placement fires OnFightRacerUpdated, and
 * CheckFightForNullUser then runs on the changed fight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvidenceTranserObjects;
using ZaldaRel.Sortition.Dto;
using ZaldaRel.Sortition.Events;
using ZaldaRel.Sortition.Implementation.RoundRobin;
using ZaldaRel.Sortition.Implementation.SingleElimination.Mappers;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
	public class SingleEliminationSortition32 : SingleEliminationSortition
	{
		public SingleEliminationSortition32(SingleEliminationSortition correctionSortitionParent) : base(correctionSortitionParent)
		{
		}

		public SingleEliminationSortition32()
		{
		}

		public override SingleEliminationType SingleEliminationType
		{
			get
			{
				return SingleEliminationType.Racers32;
			}
		}

		public override string SortitionTypeCode
		{
			get
			{
				return "SIN32";
			}
		}

		protected override void CreateCorrections(Fight sourceFight)
		{
			// Base behaviour runs before any mapping lookup; when the key is absent, that is all
			// that happens.
			base.CreateCorrections(sourceFight);
			Dictionary<int, List<Tuple<int, int, int>>> correctionMapping = CorrectionFightMapper32.CorrectionMapping;
			if (correctionMapping.ContainsKey(sourceFight.Sequence))
			{
				using (List<Tuple<int, int, int>>.Enumerator enumerator = correctionMapping[sourceFight.Sequence].GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Tuple<int, int, int> item = enumerator.Current;
						// Item1 is 1-based, so round 1 maps to Rounds[0].
						var round = Rounds[item.Item1 - 1];
						// Finds the fight the source winner has already won in that round, whose
						// loser gets a second chance. More than one match makes SingleOrDefault
						// throw.
						var fight = round.Fights.Where((Fight f) => f.FightResult != null && f.FightResult.Winner.Equals(sourceFight.FightResult.Winner)).SingleOrDefault();
						// Kept when the winner has not yet won in that round, so the correction
						// slot receives a bye.
						UserDto loser = new NullRacer();
						if (fight == null)
						{
							fight = round.Fights.Where((Fight f) => f.FightResult == null && (f.Racer1.Equals(sourceFight.FightResult.Winner) || f.Racer2.Equals(sourceFight.FightResult.Winner))).SingleOrDefault();
						}
						else
						{
							loser = fight.FightResult.Loser;
						}
						System.Diagnostics.Debug.Assert(fight != null);
						var correctionFight = CorrectionSortition.Fights.Where((Fight f) => f.Sequence == item.Item2).SingleOrDefault();
						System.Diagnostics.Debug.Assert(correctionFight != null);
						if (item.Item3 == 1)
						{
							correctionFight.Racer1 = loser;
							OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, correctionFight.Id, correctionFight.Racer1.Id, FightRacerPosition.Racer1));
						}
						else
						{
							correctionFight.Racer2 = loser;
							OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, correctionFight.Id, correctionFight.Racer2.Id, FightRacerPosition.Racer2));
						}
						this.CheckFightForNullUser(correctionFight);
					}
				}
			}
		}

		protected override void CreateRepassage(Fight sourceFight)
		{
			base.CreateRepassage(sourceFight);
			Dictionary<int, List<Tuple<int, int, int>>> correctionMapping = CorrectionFightMapper32.CorrectionMapping;
			if (!correctionMapping.ContainsKey(sourceFight.Sequence))
			{
				return;
			}
			System.Diagnostics.Debug.Assert(sourceFight != null);
			// e.g. an entry starting with (2, 3, 1) puts this fight's loser into Racer1 of the
			// correction fight with Sequence 3.
			var fight = CorrectionSortition.Fights.Where((Fight f) => f.Sequence == correctionMapping[sourceFight.Sequence][0].Item2).SingleOrDefault();
			System.Diagnostics.Debug.Assert(fight != null);
			if (correctionMapping[sourceFight.Sequence][0].Item3 == 1)
			{
				// sourceFight.FightResult is read without a check, so the fight must already be
				// decided.
				fight.Racer1 = sourceFight.FightResult.Loser;
				OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, fight.Id, fight.Racer1.Id, FightRacerPosition.Racer1));
			}
			else
			{
				fight.Racer2 = sourceFight.FightResult.Loser;
				OnFightRacerUpdated(new FightRacerUpdatedEventArgs(CorrectionSortition.Id, fight.Id, fight.Racer2.Id, FightRacerPosition.Racer2));
			}
			this.CheckFightForNullUser(fight);
		}
	}
}
