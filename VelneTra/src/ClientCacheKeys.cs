/*
 * Constant cache key strings; keys containing {0} are templates into which a category id is
 * placed, so each category gets its own key.
 */
namespace VelneTra
{
    internal static class ClientCacheKeys
    {
        public const string CK_GET_EVENTS = "CK_GET_EVENTS";

        public const string CK_GET_AGE_AGEGORIES = "CK_GET_AGE_AGEGORIES";

        /// <summary>
        /// Age and weight category keys carry the id after "_ID_", so one category id maps to one
        /// distinct key.
        /// </summary>
        public const string CK_GET_AGE_CATEGORY = "CK_GET_AGE_CATEGORY_ID_{0}";

        public const string CK_GET_WEIGHT_CATEGORY = "CK_GET_WEIGHT_CATEGORY_ID_{0}";

        public const string CK_GET_COMBINED_SORTITION_SYSTEM = "CK_GET_COMBINED_SORTITION_SYSTEM";

        public const string CK_GET_SORTITION_CONFIGURATION = "CK_GET_SORTITION_CONFIGURATION";
    }
}
