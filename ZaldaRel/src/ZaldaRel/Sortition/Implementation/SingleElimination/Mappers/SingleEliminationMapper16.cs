/*
 * Holds two fixed lookup tables for a 16-position bracket, built once when the type is first used
 * and shared with every caller through the same dictionary instances. Mapping keys 1 to 4 each
 * list the positions with one remainder mod 4, so together they cover positions 1 to 16 once each.
 * Keys 5 to 8 repeat keys 4 to 1 with their two halves swapped. Groups A to D split those
 * positions into pairs taken in order.
 */
using System;
using System.Collections.Generic;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Mappers
{
    internal static class SingleEliminationMapper16
    {
        private static Dictionary<int, IList<int>> CreateSortitionMapping()
        {
            var list = new Dictionary<int, IList<int>>();

            list.Add(1, new List<int>() { 1, 9, 5, 13 });
            list.Add(2, new List<int>() { 2, 10, 6, 14 });
            list.Add(3, new List<int>() { 3, 11, 7, 15 });
            list.Add(4, new List<int>() { 4, 12, 8, 16 });

            // Key 5 mirrors key 4: {4, 12, 8, 16} becomes {8, 16, 4, 12}.
            list.Add(5, new List<int>() { 8, 16, 4, 12 });
            list.Add(6, new List<int>() { 7, 15, 3, 11 });
            list.Add(7, new List<int>() { 6, 14, 2, 10 });
            list.Add(8, new List<int>() { 5, 13, 1, 9 });

            return list;
        }

        private static Dictionary<string, IList<Tuple<int, int>>> CreateGroups()
        {
            var groups = new Dictionary<string, IList<Tuple<int, int>>>();

            groups.Add("A", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(1, 9), 
                    new Tuple<int, int>(5, 13)
                });
            // Group B holds the positions of key 3 and group C those of key 2, so B takes
            // remainder 3 mod 4 and C remainder 2, as in the 8 and 32 tables.
            groups.Add("B", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(3, 11), 
                    new Tuple<int, int>(7, 15)
                });
            groups.Add("C", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(2, 10), 
                    new Tuple<int, int>(6, 14)
                });
            groups.Add("D", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(4, 12), 
                    new Tuple<int, int>(8, 16)
                });

            return groups;
        }

        private static readonly Dictionary<int, IList<int>> sortitionMapping = CreateSortitionMapping();
        private static readonly Dictionary<string, IList<Tuple<int, int>>> groups = CreateGroups();

        public static Dictionary<int, IList<int>> Mapping { get { return sortitionMapping; } }
        public static Dictionary<string, IList<Tuple<int, int>>> Groups { get { return groups; } }
    }
}
