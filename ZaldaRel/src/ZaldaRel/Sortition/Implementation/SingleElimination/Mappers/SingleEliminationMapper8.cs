/*
 * Holds two fixed lookup tables for an 8-position bracket, built once on first use and shared
 * through the same dictionary instances. Keys 1 to 4 together cover positions 1 to 8 once each.
 * Groups A to D each hold the single pair of keys 1 to 4 in that order.
 */
using System;
using System.Collections.Generic;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Mappers
{
    /// <summary>
    /// Seeding table for 8 entrants. Each of keys 1 to 8 holds the two positions of one first-round
    /// fight.
    /// </summary>
    internal static class SingleEliminationMapper8
    {
        private static Dictionary<int, IList<int>> CreateSortitionMapping()
        {
            var list = new Dictionary<int, IList<int>>();

            // The first-round order is 1-5, 3-7, 2-6, 4-8, the same pairs and order as fights 1 to
            // 4 in the 8-entrant template.
            list.Add(1, new List<int>() { 1, 5 });
            list.Add(2, new List<int>() { 3, 7 });
            list.Add(3, new List<int>() { 2, 6 });
            list.Add(4, new List<int>() { 4, 8 });

            // Keys 5 to 8 mirror keys 4 to 1, so seed 5 meets seed 4 and seed 8 meets seed 1.
            list.Add(5, new List<int>() { 8, 4 });
            list.Add(6, new List<int>() { 6, 2 });
            list.Add(7, new List<int>() { 7, 3 });
            list.Add(8, new List<int>() { 5, 1 });

            return list;
        }

        private static Dictionary<string, IList<Tuple<int, int>>> CreateGroups()
        {
            var groups = new Dictionary<string, IList<Tuple<int, int>>>();

            // Group B gets positions 3 and 7 and group C gets 2 and 6; the template files fights 2
            // and 3, which hold these pairs, into B and C the same way.
            groups.Add("A", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(1, 5) 
                });
            groups.Add("B", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(3, 7)
                });
            groups.Add("C", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(2, 6)
                });
            groups.Add("D", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(4, 8)
                });

            return groups;
        }

        private static readonly Dictionary<int, IList<int>> sortitionMapping = CreateSortitionMapping();
        private static readonly Dictionary<string, IList<Tuple<int, int>>> groups = CreateGroups();

        public static Dictionary<int, IList<int>> Mapping { get { return sortitionMapping; } }
        public static Dictionary<string, IList<Tuple<int, int>>> Groups { get { return groups; } }
    }
}
