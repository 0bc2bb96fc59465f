/*
 * Ranks match results by win count alone: GetResults takes the entries from the inherited
 * ExtractResults, sorts them by descending wins and numbers their Order from 1.
 */
using System.Linq;
using Sortition.Dto;
using ZaldaRel.Sortition.Model;
using EvidenceTranserObjects;
using Sortition.Model;

namespace ZaldaRel.Sortition.Implementation.Match
{
    public class MatchSortitionResultCalculator : ResultCalculator
    {
        private readonly global::Sortition.Implementation.Match.MatchSortition sortition;

        public MatchSortitionResultCalculator(global::Sortition.Implementation.Match.MatchSortition sortition)
            : base(sortition)
        {
            
        }
        public override ResultInfo GetResults()
        {
            ResultInfo info = new ResultInfo();
            var extractedResults = this.ExtractResults();
            // Only wins decide the order, and equal wins keep their extraction order because
            // OrderByDescending is a stable sort.
            var results = extractedResults.OrderByDescending(rs => rs.Wins).ToList();
            // Places stay consecutive even when wins are equal, so wins 3, 3, 1 become places 1,
            // 2, 3, with no shared place and no manual-ordering flag.
            for (int i = 0; i < results.Count; i++)
                results[i].Order = i + 1;
            info.Results = results;
            return info;
        }
    } 
}
