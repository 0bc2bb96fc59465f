/*
 * Builds a static lookup once, at type initialization, from an integer key to a list of integer
 * triples. CorrectionMapping returns that same dictionary instance, so a change made by one caller
 * is visible to every other caller.
 */
using System;
using System.Collections.Generic;
using ZaldaRel.Sortition.Implementation;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
    internal static class CorrectionFightMapper64
    {
        static readonly Dictionary<int, List<Tuple<int, int, int>>> correctionMapping = CreateCorrectionMapping();
        #region Methodes

        static Dictionary<int, List<Tuple<int, int, int>>> CreateCorrectionMapping()
        {
            // Dictionary.Add throws on a repeated key, so each of the six keys may be added only
            // once.
            var map = new Dictionary<int, List<Tuple<int, int, int>>>();

            // Keys 57 to 60 each get four triples: (1, key+4, 1), (2, key+4, 2), (3, key+8, 2) and
            // (4, key+12, 2). Key 58 gives (1,62,1), (2,62,2), (3,66,2) and (4,70,2).
            var list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 61, 1));
            list.Add(new Tuple<int, int, int>(2, 61, 2));
            list.Add(new Tuple<int, int, int>(3, 65, 2));
            list.Add(new Tuple<int, int, int>(4, 69, 2));
            map.Add(57, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 62, 1));
            list.Add(new Tuple<int, int, int>(2, 62, 2));
            list.Add(new Tuple<int, int, int>(3, 66, 2));
            list.Add(new Tuple<int, int, int>(4, 70, 2));
            map.Add(58, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 63, 1));
            list.Add(new Tuple<int, int, int>(2, 63, 2));
            list.Add(new Tuple<int, int, int>(3, 67, 2));
            list.Add(new Tuple<int, int, int>(4, 71, 2));
            map.Add(59, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 64, 1));
            list.Add(new Tuple<int, int, int>(2, 64, 2));
            list.Add(new Tuple<int, int, int>(3, 68, 2));
            list.Add(new Tuple<int, int, int>(4, 72, 2));
            map.Add(60, list);

            // Keys 73 and 74 each get one triple (5, key+4, 2), so 73 maps to (5,77,2) and 74 to
            // (5,78,2).
            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(5, 77, 2));
            map.Add(73, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(5, 78, 2));
            map.Add(74, list);

            return map;
        }
        public static Dictionary<int, List<Tuple<int, int, int>>> CorrectionMapping
        {
            get { return correctionMapping; }
        }
        #endregion

    }
}
