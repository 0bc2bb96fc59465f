/*
 * Builds a static lookup once, at type initialization, from an integer key to a list of integer
 * triples. CorrectionMapping returns that same dictionary instance, so a change made by one caller
 * is seen by every other caller.
 */
using System;
using System.Collections.Generic;
using ZaldaRel.Sortition.Implementation;

namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
    internal static class CorrectionFightMapper16
    {
        static readonly Dictionary<int, List<Tuple<int, int, int>>> correctionMapping = CreateCorrectionMapping();
        #region Methodes

        static Dictionary<int, List<Tuple<int, int, int>>> CreateCorrectionMapping()
        {
            var map = new Dictionary<int, List<Tuple<int, int, int>>>();

            // Keys 9 to 12 each get two triples whose middle value is the key plus 4 and whose
            // first and last values are 1,1 and 2,2; key 9 gives (1,13,1) and (2,13,2).
            var list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 13, 1));
            list.Add(new Tuple<int, int, int>(2, 13, 2));
            map.Add(9, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 14, 1));
            list.Add(new Tuple<int, int, int>(2, 14, 2));
            map.Add(10, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 15, 1));
            list.Add(new Tuple<int, int, int>(2, 15, 2));
            map.Add(11, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(1, 16, 1));
            list.Add(new Tuple<int, int, int>(2, 16, 2));
            map.Add(12, list);

            // Keys 17 and 18 each get one triple starting with 3 and ending with 2, with middle
            // values 22 and 21 respectively.
            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(3, 22, 2));
            map.Add(17, list);

            list = new List<Tuple<int, int, int>>();
            list.Add(new Tuple<int, int, int>(3, 21, 2));
            map.Add(18, list);

            return map;
        }
        public static Dictionary<int, List<Tuple<int, int, int>>> CorrectionMapping
        {
            get { return correctionMapping; }
        }
        #endregion

    }
}
