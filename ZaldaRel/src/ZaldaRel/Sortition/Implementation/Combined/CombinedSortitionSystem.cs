/*
 * Holds the settings of a combined sortition and turns its two encoded strings into parsed rules
 * as soon as they are assigned. Setting PlayingSystemEncoded builds a
 * CombinedSortitionQualificationRules and keeps its Rules, and setting SortitionSystemEncoded does
 * the same with CombinedSortitionSortitionRules. Until a setter runs, the matching rules property
 * returns null, and any parse exception surfaces from the setter.
 */
using System;
using System.Collections.Generic;
using ZaldaRel.Sortition.Interfaces;

namespace ZaldaRel.Sortition.Implementation.Combined
{
    public class CombinedSortitionSystem : ICombinedSortitionSystem
    {
        private string playingSystemEncoded = string.Empty;
        private string sortitionSystemEncoded = string.Empty;

        private IList<Tuple<string, int, int, int>> qualificationRules = null;
        private IDictionary<string, int> sortitionRules = null;

        #region ICombinedSortitionSystem Members

        public int Id { get; set; }

        public int Racers { get; set; }

        public string Description { get; set; }

        public bool UseCorrectionSortition { get; set; }

        public IList<Tuple<string, int, int, int>> QualificationRules
        {
            get { return qualificationRules; }
        }

        public IDictionary<string, int> SortitionRules
        {
            get { return sortitionRules; }
        }

        public string PlayingSystemEncoded
        {
            get { return this.playingSystemEncoded; }
            set
            {
                // The string is stored before it is parsed, so if parsing throws, the getter
                // returns the new string while QualificationRules keeps its earlier value.
                this.playingSystemEncoded = value;
                var rules = new CombinedSortitionQualificationRules(this.playingSystemEncoded);
                this.qualificationRules = rules.Rules;
            }
        }

        public string SortitionSystemEncoded
        {
            get { return this.sortitionSystemEncoded; }
            set
            {
                this.sortitionSystemEncoded = value;
                var rules = new CombinedSortitionSortitionRules(this.sortitionSystemEncoded);
                this.sortitionRules = rules.Rules;
            }
        }

        #endregion ICombinedSortitionSystem Members
    }
}
