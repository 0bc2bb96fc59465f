/*
 * Holds two fixed lookup tables for a 32-position bracket, built once when the type is first used
 * and shared through the same dictionary instances. Mapping keys 1 to 4 each list the eight
 * positions with one remainder mod 4, covering 1 to 32 once each. Keys 5 to 8 repeat keys 4 to 1
 * with their two halves of four swapped. Groups A to D split keys 1, 3, 2 and 4 into consecutive
 * pairs, so group A is (1,17), (9,25), (5,21), (13,29).
 */
using System;
using System.Collections.Generic;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Mappers
{
    internal static class SingleEliminationMapper32
    {
        private static Dictionary<int, IList<int>> CreateSortitionMapping()
        {
            var list = new Dictionary<int, IList<int>>();

            list.Add(1, new List<int>() { 1, 17, 9, 25, 5, 21, 13, 29 });
            list.Add(2, new List<int>() { 2, 18, 10, 26, 6, 22, 14, 30 });
            list.Add(3, new List<int>() { 3, 19, 11, 27, 7, 23, 15, 31 });
            list.Add(4, new List<int>() { 4, 20, 12, 28, 8, 24, 16, 32 });

            // Key 5 is key 4 with halves swapped: {4, 20, 12, 28} followed by {8, 24, 16, 32}
            // becomes {8, 24, 16, 32, 4, 20, 12, 28}.
            list.Add(5, new List<int>() { 8, 24, 16, 32, 4, 20, 12, 28 });
            list.Add(6, new List<int>() { 7, 23, 15, 31, 3, 19, 11, 27 });
            list.Add(7, new List<int>() { 6, 22, 14, 30, 2, 18, 10, 26 });
            list.Add(8, new List<int>() { 5, 21, 13, 29, 1, 17, 9, 25 });

            return list;
        }

        private static Dictionary<string, IList<Tuple<int, int>>> CreateGroups()
        {
            var groups = new Dictionary<string, IList<Tuple<int, int>>>();

            groups.Add("A", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(1, 17), 
                    new Tuple<int, int>(9, 25),
                    new Tuple<int, int>(5, 21),
                    new Tuple<int, int>(13, 29)
                });
            groups.Add("B", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(3, 19), 
                    new Tuple<int, int>(11, 27),
                    new Tuple<int, int>(7, 23),
                    new Tuple<int, int>(15, 31)
                });
            groups.Add("C", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(2, 18), 
                    new Tuple<int, int>(10, 26),
                    new Tuple<int, int>(6, 22),
                    new Tuple<int, int>(14, 30)
                });
            groups.Add("D", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(4, 20), 
                    new Tuple<int, int>(12, 28),
                    new Tuple<int, int>(8, 24),
                    new Tuple<int, int>(16, 32)
                });

            return groups;
        }

        /// <summary>
        /// Static initializers run in textual order, but each one only calls its own factory
        /// method, so the order of these two fields does not matter.
        /// </summary>
        private static readonly Dictionary<int, IList<int>> sortitionMapping = CreateSortitionMapping();
        private static readonly Dictionary<string, IList<Tuple<int, int>>> groups = CreateGroups();

        public static Dictionary<int, IList<int>> Mapping { get { return sortitionMapping; } }
        public static Dictionary<string, IList<Tuple<int, int>>> Groups { get { return groups; } }
    }
}
