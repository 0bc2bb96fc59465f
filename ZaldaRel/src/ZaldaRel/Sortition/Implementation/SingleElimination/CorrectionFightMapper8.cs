/*
 * Builds a static lookup once, from each key 1 to 8 to a single integer pair, and shares that same
 * dictionary instance through CorrectionMapping.
 */
using System;
using System.Collections.Generic;
using ZaldaRel.Sortition.Implementation;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
    internal static class CorrectionFightMapper8
    {
        static readonly Dictionary<int, Tuple<int, int>> correctionMapping = CreateCorrectionMapping();
        #region Methodes

        static Dictionary<int, Tuple<int, int>> CreateCorrectionMapping()
        {
            var map = new Dictionary<int, Tuple<int, int>>();

            // Keys 1 to 4 map onto 7 and 8, and keys 5 to 8 map onto 9 and 10. Each first value
            // appears twice, once with second value 1 and once with 2; for example, 7 maps to
            // (9,1) and 6 to (9,2).
            map.Add(1, new Tuple<int, int>(7, 1));
            map.Add(2, new Tuple<int, int>(7, 2));
            map.Add(3, new Tuple<int, int>(8, 1));
            map.Add(4, new Tuple<int, int>(8, 2));
            // Each key points to its own fight and slot; reordering these entries leaves the
            // dictionary unchanged.
            map.Add(6, new Tuple<int, int>(9, 2));
            map.Add(5, new Tuple<int, int>(10, 2));
            map.Add(7, new Tuple<int, int>(9, 1));
            map.Add(8, new Tuple<int, int>(10, 1));



            return map;
        }
        public static Dictionary<int, Tuple<int, int>> CorrectionMapping
        {
            get { return correctionMapping; }
        }
        #endregion

    }
}
