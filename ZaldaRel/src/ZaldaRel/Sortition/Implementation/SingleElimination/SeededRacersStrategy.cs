/*
 * Places racers into the first-round fights of a single-elimination bracket in three fixed passes.
 * Seeded racers go to positions taken from a per-size mapping, unseeded racers go into the groups
 * with the fewest clubmates, and FillNullRacers runs last. nullUserCounter is set before the
 * passes and holds the byes still to hand out, and seeded racers use them before anyone else. A
 * racer with no free slot raises InvalidOperationException, and racers already placed stay placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvidenceTranserObjects;
using Sortition;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;
using ZaldaRel.Sortition.Dto;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation.RoundRobin;
using ZaldaRel.Sortition.Implementation.SingleElimination.Mappers;
using ZaldaRel.Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
	public class SeededRacersStrategy : FillRacerStrategy
	{
		/// <summary>
		/// Byes left to give; each NullRacer set beside a seeded racer lowers it by one.
		/// </summary>
		private int nullUserCounter;

		public SeededRacersStrategy(SingleEliminationSortition sortition) : base(sortition)
		{
		}

		public override void FillRacers()
		{
			// Counts the empty first-round slots: e.g. 8 fights and 11 racers give 16 - 11 = 5
			// byes. With more racers than slots it is negative, so no byes are given and the
			// surplus unseeded racers fail placement.
			this.nullUserCounter = base.sortition.Rounds[0].Fights.Count * 2 - base.Racers.Count;
			// Seeded racers go first so the lowest seeds claim their fixed positions and the byes
			// before unseeded racers fill the rest.
			this.FillSeededRacers();
			this.FillNotSeededUsers();
			this.FillNullRacers();
		}

		private void FillSeededRacers()
		{
			// Brackets of 4 racers skip seeded placement.
			if (base.sortition is SingleEliminationSortition4)
			{
				return;
			}
			Dictionary<int, IList<int>> mapping = this.GetMapping();
			// Sorted by ascending seed number, so seed 1 gets the first bye.
			List<UserDto> seededRacers = (from u in base.Racers
			where u.SortitionNumber > 0
			select u).OrderBy((UserDto u) => u.SortitionNumber).ToList();
			if (seededRacers.Count > 8)
			{
				throw new BadSortitionConfigurationException("Počet nasazených závodníků nemůže překročit počet " + 8);
			}
			foreach (UserDto racer in seededRacers)
			{
				this.FillSeededRacer(mapping, racer);
			}
		}

		private void FillNotSeededUsers()
		{
			List<UserDto> notSeededRacers = (from u in base.Racers
			where u.SortitionNumber == 0
			select u).OrderBy((UserDto u) => u.SortitionNumber).ToList();
			// Failures are only collected to count them for the exception; successful placements
			// are not undone.
			List<UserDto> unplacedRacers = new List<UserDto>();
			foreach (UserDto racer in notSeededRacers)
			{
				if (!this.FillNotSeededUser(racer))
				{
					unplacedRacers.Add(racer);
				}
			}
			if (unplacedRacers.Count <= 0)
			{
				return;
			}
			throw new InvalidOperationException($"The are {unplacedRacers.Count}, that could not be placed inside sortition.");
		}

		private bool FillNotSeededUser(UserDto racer)
		{
			// Groups come ordered fewest clubmates first, then most free slots, which spreads a
			// club's racers across the bracket.
			IList<Tuple<int, int, FightGroup>> sortedGroups = SinglEEliminationHelper.SortGroupFights(base.sortition.Groups.Values.ToList(), racer.ClubId, racer.Club);
			foreach (Tuple<int, int, FightGroup> item in sortedGroups)
			{
				if (this.SearchPassingFightInGroup(item, racer))
				{
					return true;
				}
			}
			return false;
		}

		private bool SearchPassingFightInGroup(Tuple<int, int, FightGroup> fightGroup, UserDto racer)
		{
			bool filled = false;
			// A leaf group takes the racer into its own fights; otherwise its subgroups are
			// re-sorted for this racer and searched depth-first until one accepts.
			if (fightGroup.Item3.Subgroups.Count == 0)
			{
				filled = this.FillFight(fightGroup.Item3.Fights, racer);
			}
			else
			{
				IList<Tuple<int, int, FightGroup>> subgroups = SinglEEliminationHelper.SortGroupFights(fightGroup.Item3.Subgroups.Values.ToList(), racer.ClubId, racer.Club);
				foreach (Tuple<int, int, FightGroup> subgroup in subgroups)
				{
					filled = this.SearchPassingFightInGroup(subgroup, racer);
					if (filled)
					{
						break;
					}
				}
			}
			return filled;
		}

		/// <summary>
		/// The first empty slot wins, Racer1 before Racer2. A NullRacer counts as occupied, so
		/// false means every slot is taken.
		/// </summary>
		private bool FillFight(IList<Fight> fights, UserDto racer, bool checkClub = false)
		{
			bool result = false;
			foreach (Fight fight in fights)
			{
				if (fight.Racer1 == null)
				{
					fight.Racer1 = racer;
					result = true;
				}
				else if (fight.Racer2 == null)
				{
					fight.Racer2 = racer;
					result = true;
				}
				if (result)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Picks the table for bracket size 8, 16, 32 or 64 and passes it through
		/// SortitionUtils.ShuffleMapping before use; any other size gives null.
		/// </summary>
		private Dictionary<int, IList<int>> GetMapping()
		{
			Dictionary<int, IList<int>> mapping = null;
			if (base.sortition is SingleEliminationSortition8)
			{
				mapping = SingleEliminationMapper8.Mapping;
			}
			else if (base.sortition is SingleEliminationSortition16)
			{
				mapping = SingleEliminationMapper16.Mapping;
			}
			else if (base.sortition is SingleEliminationSortition32)
			{
				mapping = SingleEliminationMapper32.Mapping;
			}
			else if (base.sortition is SingleEliminationSortition64)
			{
				mapping = SingleEliminationMapper64.Mapping;
			}
			this.ShuffleMapping(mapping);
			return mapping;
		}

		private void ShuffleMapping(Dictionary<int, IList<int>> mapping)
		{
			SortitionUtils.ShuffleMapping(mapping);
		}

		private Dictionary<string, IList<Tuple<int, int>>> GetGrouping()
		{
			Dictionary<string, IList<Tuple<int, int>>> grouping = null;
			if (base.sortition is SingleEliminationSortition8)
			{
				grouping = SingleEliminationMapper8.Groups;
			}
			else if (base.sortition is SingleEliminationSortition16)
			{
				grouping = SingleEliminationMapper16.Groups;
			}
			else if (base.sortition is SingleEliminationSortition32)
			{
				grouping = SingleEliminationMapper32.Groups;
			}
			else if (base.sortition is SingleEliminationSortition64)
			{
				grouping = SingleEliminationMapper64.Groups;
			}
			return grouping;
		}

		private void FillSeededRacer(Dictionary<int, IList<int>> mapping, UserDto racer)
		{
			// Candidate positions for this seed; a seed number missing from the mapping throws
			// KeyNotFoundException.
			IList<int> positions = mapping[racer.SortitionNumber];
			bool found = false;
			for (int i = 0; i < positions.Count; i++)
			{
				// Finds the fight holding this position in either slot. Candidates are tried in
				// list order and the first free one is taken.
				SingleEliminationFight singleEliminationFight = base.sortition.Fights.Where((Fight f) => ((SingleEliminationFight)f).Position1 == positions[i] || ((SingleEliminationFight)f).Position2 == positions[i]).FirstOrDefault() as SingleEliminationFight;
				System.Diagnostics.Debug.Assert(singleEliminationFight != null);
				if (singleEliminationFight.Position1 == positions[i] && singleEliminationFight.Racer1 == null)
				{
					singleEliminationFight.Racer1 = racer;
					found = true;
					if (this.nullUserCounter > 0)
					{
						singleEliminationFight.Racer2 = new NullRacer();
						this.nullUserCounter--;
					}
				}
				else if (singleEliminationFight.Position2 == positions[i] && singleEliminationFight.Racer2 == null)
				{
					singleEliminationFight.Racer2 = racer;
					found = true;
					if (this.nullUserCounter > 0)
					{
						// A bye always sits in Racer2, so the seeded racer moves to Racer1 first.
						singleEliminationFight.Racer1 = singleEliminationFight.Racer2;
						singleEliminationFight.Racer2 = new NullRacer();
						this.nullUserCounter--;
					}
				}
				if (found)
				{
					break;
				}
			}
			if (!found)
			{
				throw new InvalidOperationException($"The fight for user with Sortition number {racer.SortitionNumber} could not be found.");
			}
		}
	}
}
