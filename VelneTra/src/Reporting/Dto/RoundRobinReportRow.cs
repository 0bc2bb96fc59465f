/*
 * Represents one racer's row in a round-robin table: total points, result points and each fight's
 * result keyed by an int.
 */
using System.Collections.Generic;

using EvidenceTranserObjects;

namespace VelneTra.Reporting.Dto
{
	public class RoundRobinReportRow
	{
		public UserDto Racer { get; set; }

		public decimal Points { get; set; }

		public decimal ResultPoints { get; set; }

        public IDictionary<int, FightResult> Fights
        {
            get { return this.fights; }
            set { this.fights = value; }
        }

        /// <summary>
        /// Starts as an empty dictionary rather than null, though the setter can replace it.
        /// </summary>
        private IDictionary<int, FightResult> fights = new Dictionary<int, FightResult>();
    }
}
