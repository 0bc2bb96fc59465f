/*
 * Parses an encoded rule string into tuples of a name and three integers, and parsing runs once,
 * in the constructor.
 */
using System;
using System.Collections.Generic;

namespace ZaldaRel.Sortition.Implementation.Combined
{
    public class CombinedSortitionQualificationRules
    {
        private string encodedRules = string.Empty;
        private IList<Tuple<string, int, int, int>> rules = new List<Tuple<string, int, int, int>>(0);

        public IList<Tuple<string, int, int, int>> Rules { get { return rules; } }

        public CombinedSortitionQualificationRules(string encodedRules)
        {
            this.encodedRules = encodedRules;
            ParseRules();
        }

        private void ParseRules()
        {
            if (string.IsNullOrEmpty(encodedRules))
                throw new InvalidOperationException("Cannot parse the Qualification rules: The input string is null or empty");

            rules.Clear();
            // Each ';'-separated item has the form {name:q1-q2:q3}, so "{A:4-1:2}" yields ("A", 4,
            // 1, 2); braces are stripped and whitespace around each part is trimmed.
            var rulesArr = encodedRules.Split(';');
            foreach (var item in rulesArr)
            {
                var r = item.Replace("{", string.Empty);
                r = r.Replace("}", string.Empty);
                // An item without '-' or ':', such as the empty item after a trailing ';', throws
                // IndexOutOfRangeException, and a non-numeric part throws FormatException.
                var sq = r.Split('-');

                var pq1 = sq[0].Split(':');

                var pq2 = sq[1].Split(':');
                var name = pq1[0].Trim();
                var q1 = int.Parse(pq1[1].Trim());
                var q2 = int.Parse(pq2[0].Trim());
                var q3 = int.Parse(pq2[1].Trim());

                var rule = new Tuple<string, int, int, int>(name, q1, q2, q3);
                rules.Add(rule);
            }
        }
    }
}
