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
    internal static class CorrectionFightMapper32
    {
        static readonly Dictionary<int, List<Tuple<int, int, int>>> correctionMapping = CreateCorrectionMapping();
        #region Methodes

        static Dictionary<int, List<Tuple<int, int, int>>> CreateCorrectionMapping()
        {
            // Dictionary.Add throws on a repeated key, so each key may be added only once here.
            var map = new Dictionary<int, List<Tuple<int, int, int>>>();

            // Keys 25 to 28 each get three triples: (1, key+4, 1), (2, key+4, 2) and (3, key+8,
            // 2). Key 26, for example, gives (1,30,1), (2,30,2) and (3,34,2).
            var list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 29, 1));
            list.Add(new Tuple<int, int, int>(2, 29, 2));
            list.Add(new Tuple<int, int, int>(3, 33, 2));
            map.Add(25, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 30, 1));
            list.Add(new Tuple<int, int, int>(2, 30, 2));
            list.Add(new Tuple<int, int, int>(3, 34, 2));
            map.Add(26, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 31, 1));
            list.Add(new Tuple<int, int, int>(2, 31, 2));
            list.Add(new Tuple<int, int, int>(3, 35, 2));
            map.Add(27, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 32, 1));
            list.Add(new Tuple<int, int, int>(2, 32, 2));
            list.Add(new Tuple<int, int, int>(3, 36, 2));
            map.Add(28, list);

            // Keys 37 and 38 each get a single triple (4, key+4, 2), which gives (4,41,2) and
            // (4,42,2).
            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(4, 41, 2));
            map.Add(37, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(4, 42, 2));
            map.Add(38, list);

            return map;
        }
        public static Dictionary<int, List<Tuple<int, int, int>>> CorrectionMapping
        {
            get { return correctionMapping; }
        }
        #endregion

    }
}
