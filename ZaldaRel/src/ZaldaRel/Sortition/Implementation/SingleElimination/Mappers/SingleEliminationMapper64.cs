/*
 * Supplies fixed seeding tables for a 64-position single-elimination bracket. Mapping gives each
 * of keys 1 to 8 a list of sixteen positions, and Groups splits 32 position pairs into four named
 * groups, A to D. Both tables are built once, when the type initializes, and the static properties
 * hand out those same instances to every caller.
 */
using System;
using System.Collections.Generic;

namespace ZaldaRel.Sortition.Implementation.SingleElimination.Mappers
{
    /// <summary>
    /// Seeding table for 64 entrants. Keys 1 to 8 each map to sixteen bracket positions.
    /// </summary>
    internal static class SingleEliminationMapper64
    {
        private static Dictionary<int, IList<int>> CreateSortitionMapping()
        {
            // Entries go in through Add, so a repeated key would throw while the type initializes,
            // and neither table could then be used.
            var list = new Dictionary<int, IList<int>>();

            // Between them, keys 1 to 4 hold each of positions 1 to 64 exactly once. Key 1 holds
            // the positions that leave remainder 1 when divided by 4, key 2 those with remainder
            // 2, key 3 those with remainder 3, and key 4 the multiples of 4.
            list.Add(1, new List<int>() { 1, 33, 17, 49, 9, 41, 25, 57, 5, 37, 21, 53, 13, 45, 29, 61 });
            list.Add(2, new List<int>() { 2, 34, 18, 50, 10, 42, 26, 58, 6, 38, 22, 54, 14, 46, 30, 62 });
            list.Add(3, new List<int>() { 3, 35, 19, 51, 11, 43, 27, 59, 7, 39, 23, 55, 15, 47, 31, 63 });
            list.Add(4, new List<int>() { 4, 36, 20, 52, 12, 44, 28, 60, 8, 40, 24, 56, 16, 48, 32, 64 });

            // Keys 5 to 8 mirror keys 4 to 1 with the two halves swapped. For example, key 4
            // begins 4,36,20,52 and key 5 begins 8,40,24,56.
            list.Add(5, new List<int>() { 8, 40, 24, 56, 16, 48, 32, 64, 4, 36, 20, 52, 12, 44, 28, 60 });
            // Key 6 holds key 3's positions, key 7 key 2's and key 8 key 1's, each with its two
            // halves swapped.
            list.Add(6, new List<int>() { 7, 39, 23, 55, 15, 47, 31, 63, 3, 35, 19, 51, 11, 43, 27, 59 });
            list.Add(7, new List<int>() { 6, 38, 22, 54, 14, 46, 30, 62, 2, 34, 18, 50, 10, 42, 26, 58 });
            list.Add(8, new List<int>() { 5, 37, 21, 53, 13, 45, 29, 61, 1, 33, 17, 49, 9, 41, 25, 57 });

            return list;
        }

        /// <summary>
        /// Each group holds eight position pairs. In every pair the second position is 32 above the
        /// first, as in (1,33).
        /// </summary>
        private static Dictionary<string, IList<Tuple<int, int>>> CreateGroups()
        {
            var groups = new Dictionary<string, IList<Tuple<int, int>>>();

            // Read as consecutive pairs, each key's list matches one group in the same order. Key
            // 1 is group A, key 2 is group C, key 3 is group B and key 4 is group D.
            groups.Add("A", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(1, 33), 
                    new Tuple<int, int>(17, 49),
                    new Tuple<int, int>(9, 41),
                    new Tuple<int, int>(25, 57),
                    new Tuple<int, int>(5, 37), 
                    new Tuple<int, int>(21, 53),
                    new Tuple<int, int>(13, 45),
                    new Tuple<int, int>(29, 61)
                });
            groups.Add("B", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(3, 35), 
                    new Tuple<int, int>(19, 51),
                    new Tuple<int, int>(11, 43),
                    new Tuple<int, int>(27, 59),
                    new Tuple<int, int>(7, 39), 
                    new Tuple<int, int>(23, 55),
                    new Tuple<int, int>(15, 47),
                    new Tuple<int, int>(31, 63)
                });
            groups.Add("C", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(2, 34), 
                    new Tuple<int, int>(18, 50),
                    new Tuple<int, int>(10, 42),
                    new Tuple<int, int>(26, 58),
                    new Tuple<int, int>(6, 38), 
                    new Tuple<int, int>(22, 54),
                    new Tuple<int, int>(14, 46),
                    new Tuple<int, int>(30, 62)
                });
            groups.Add("D", new List<Tuple<int, int>>()
                {
                    new Tuple<int, int>(4, 36), 
                    new Tuple<int, int>(20, 52),
                    new Tuple<int, int>(12, 44),
                    new Tuple<int, int>(28, 60),
                    new Tuple<int, int>(8, 40), 
                    new Tuple<int, int>(24, 56),
                    new Tuple<int, int>(16, 48),
                    new Tuple<int, int>(32, 64)
                });

            return groups;
        }

        /// <summary>
        /// These are static and shared, so changing a returned collection changes the table for
        /// every later bracket.
        /// </summary>
        private static readonly Dictionary<int, IList<int>> sortitionMapping = CreateSortitionMapping();
        /// <summary>
        /// Static field initializers run in the order they are written, before either property is
        /// first read, so both tables are complete when a caller reaches them.
        /// </summary>
        private static readonly Dictionary<string, IList<Tuple<int, int>>> groups = CreateGroups();

        public static Dictionary<int, IList<int>> Mapping { get { return sortitionMapping; } }
        public static Dictionary<string, IList<Tuple<int, int>>> Groups { get { return groups; } }
    }
}
