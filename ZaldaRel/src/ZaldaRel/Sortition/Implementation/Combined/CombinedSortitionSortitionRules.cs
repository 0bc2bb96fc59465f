/*
 * Parses a string of comma-separated "name/number" entries into a name-to-number dictionary when
 * the object is constructed. For example, "A/1, B/2" gives A→1 and B→2, with spaces around each
 * part trimmed. Parsing throws on a null or empty string, on an entry without a slash (a trailing
 * comma produces one), on a number int.Parse rejects, and on a repeated name, which Dictionary's
 * Add refuses.
 */
using System;
using System.Collections.Generic;

namespace ZaldaRel.Sortition.Implementation.Combined
{
    internal class CombinedSortitionSortitionRules
    {
        private string encodedRules = string.Empty;

        private IDictionary<string, int> rules = new Dictionary<string, int>(0);
        public IDictionary<string, int> Rules
        {
            get { return this.rules; }
        }

        public CombinedSortitionSortitionRules(string encodedRules)
        {
            this.encodedRules = encodedRules;

            this.ParseRules();
        }

        private void ParseRules()
        {
            if (string.IsNullOrEmpty(this.encodedRules))
                throw new InvalidOperationException("Cannot parse the Sortition rules: The input string is null or empty");

            this.rules.Clear();

            var rulesList = encodedRules.Split(new char[] { ',' });

            foreach (var r in rulesList)
            {
                var parts = r.Split(new char[] { '/' });
                var name = parts[0].Trim();
                var sequence = int.Parse(parts[1].Trim());

                var rule = new KeyValuePair<string, int>(name, sequence);
                this.rules.Add(rule);
            }
        }

    }
}
