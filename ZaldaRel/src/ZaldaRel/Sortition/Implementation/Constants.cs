/*
 * Gathers shared string keys, short string codes and one integer limit used across the sortition
 * implementation.
 */
using System;

namespace ZaldaRel.Sortition.Implementation
{
    public class Constants
    {
        /// <summary>
        /// Parameter key names. The constant's text is the exact key, so changing a value changes
        /// what gets looked up.
        /// </summary>
        public const String PARAMETER_COMBINED_SORTITION_SYSTEM = "CombinedSortitionSystem";
        public const String PARAMETER_EXTERNAL_ID = "EXTERNAL_ID";
        public const String PARAMETER_REPASSAGE_TYPE = "PARAMETER_REPASSAGE_TYPE";

        /// <summary>
        /// Codes are compared as exact text, so each must stay unique and unchanged. COR is the
        /// only one shorter than five characters.
        /// </summary>
        public const string DB_SINGLE_ELIMINATION_SORTITION = "SINGE";
        public const string DB_ROUND_ROBIN_SORTITION = "ROUND";
        public const string DB_MATCH_SORTITION = "MATCH";
        public const string DB_COMBINED_SORTITION = "COMBN";
		public const string DB_COMBINED_SINGLE_ELIMINATION_SORTITION = "COMSE";
		public const string DB_COMBINED_ROUND_ROBIN_SORTITION = "COMRR";
		public const string DB_SINGLE_ELIMINATION_SORTITION_04 = "SIN04";
		public const string DB_SINGLE_ELIMINATION_SORTITION_08 = "SIN08";
		public const string DB_SINGLE_ELIMINATION_SORTITION_16 = "SIN16";
		public const string DB_SINGLE_ELIMINATION_SORTITION_32 = "SIN32";
		public const string DB_SINGLE_ELIMINATION_SORTITION_64 = "SIN64";

		public const string DB_SINGLE_ELIMINATION_SORTITION_CORRECTION = "COR";


		public const int MAX_SEEDED_USERS = 8;
    }
}
