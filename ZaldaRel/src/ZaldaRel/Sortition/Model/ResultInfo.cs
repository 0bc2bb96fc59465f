/*
 * Wraps calculated results. NeedsManualCorrection is recomputed on every read and is true only
 * when Results is non-empty and some entry has NeedsManualOrdering set.
 */
using System.Collections.Generic;
using System.Linq;
using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Model
{
    public class ResultInfo
    { 
        public IList<WinnerOrderDto> Results { get; set; }

        public bool NeedsManualCorrection
        {
			get { return needsManualCorrection(); }
        }

        private bool needsManualCorrection()
        {
            if (Results == null || Results.Count == 0)
                return false;

            return Results.Where(r => r.NeedsManualOrdering).Any();
        }
    }
}
