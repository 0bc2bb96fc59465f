/*
 * Ranks fight groups for placing one racer. Each group gets two scores: how many of its occupied
 * slots hold racers from that racer's club, and how many slots are still free. Groups are then
 * sorted by fewest clubmates first and most free slots second.
 */
using System;
using System.Collections.Generic;
using EvidenceTranserObjects;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;
using ZaldaRel.Sortition.Dto;
using ZaldaRel.Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
	public static class SinglEEliminationHelper
	{
		public static IList<Tuple<int, int, FightGroup>> SortGroupFights(IList<FightGroup> fightGroups, int clubId, string clubName)
		{
			List<Tuple<int, int, FightGroup>> groups = new List<Tuple<int, int, FightGroup>>();
			foreach (FightGroup fightGroup in fightGroups)
			{
				int racersSum;
				int racersCountInClube;
				SinglEEliminationHelper.CalculateFightRacers(fightGroup, clubId, clubName, out racersSum, out racersCountInClube);
				// Item2 is the number of free slots: e.g. 4 fights with 5 occupied slots leave 8 -
				// 5 = 3.
				groups.Add(new Tuple<int, int, FightGroup>(racersCountInClube, fightGroup.Fights.Count * 2 - racersSum, fightGroup));
			}
			groups.Sort(delegate(Tuple<int, int, FightGroup> t1, Tuple<int, int, FightGroup> t2)
			{
				int compare = t1.Item1.CompareTo(t2.Item1);
				// Free slots are compared in reverse, giving descending order. List.Sort is
				// unstable, so groups tied on both scores may come in any order.
				return (compare != 0) ? compare : t2.Item2.CompareTo(t1.Item2);
			});
			return groups;
		}

		private static void CalculateFightRacers(FightGroup fightGroup, int clubId, string clubName, out int racersCount, out int clubRacersCount)
		{
			racersCount = 0;
			clubRacersCount = 0;
			foreach (Fight fight in fightGroup.Fights)
			{
				// NullRacer entries are not null, so they count as occupied.
				if (fight.Racer1 != null)
				{
					racersCount++;
					SinglEEliminationHelper.CheckRacerClub(fight.Racer1, clubId, clubName, ref clubRacersCount);
				}
				if (fight.Racer2 != null)
				{
					racersCount++;
					SinglEEliminationHelper.CheckRacerClub(fight.Racer2, clubId, clubName, ref clubRacersCount);
				}
			}
		}

		private static void CheckRacerClub(UserDto userDto, int clubId, string clubName, ref int clubRacersCount)
		{
			// Counts a clubmate when the ClubIds match and are non-negative, and otherwise when
			// the club name is non-blank and matches exactly, case-sensitively.
			if (userDto.ClubId >= 0 && userDto.ClubId == clubId)
			{
				clubRacersCount++;
			}
			else if (!string.IsNullOrWhiteSpace(clubName) && clubName.Equals(userDto.Club))
			{
				clubRacersCount++;
			}
		}

		private static bool AddUserToSortition(UserDto userDto, SingleEliminationSortition sortition)
		{
			bool result = false;
			return result;
		}
	}
}
