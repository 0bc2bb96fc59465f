using System.Collections.Generic;
using System.Linq;

using VelneTra.Sortition.Model;
using Sortition.Implementation.RoundRobin;
using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Implementation.Combined
{
    /// <summary>
    /// Represents a round robin Sortition.
    /// </summary>
    public class CombinedRoundRobinSortition : RoundRobinSortition
    {
        public int ParentSortitionSequence { get; set; }

        /// <summary>
        /// Number of racers who will qualify in the next step.
        /// </summary>
        public int QualifiedRacersCount { get; set; }
        /// <summary>
        /// Returns the first QualifiedRacersCount entries of Winners, in Winners order. A count of
        /// zero gives an empty list.
        /// </summary>
        public IList<UserDto> QualifiedRacers
        {
            get
            {
                var racers = (from s in Winners select s).Take(QualifiedRacersCount).Select(s => s.Racer).ToList();
                return racers;
            }
        }

		/// <summary>
		/// Gets the type of the sortition.
		/// </summary>
		/// <value>The type of the sortition.</value>
        public override VelneTra.Sortition.Model.SortitionType SortitionType
		{
			get { return VelneTra.Sortition.Model.SortitionType.CombinedRoundRobin; }
		}

        public override string SortitionTypeCode
        {
            // Short code that identifies this pool type.
            get { return "COMRR"; }
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of "CombinedRoundRobinSortition".
        /// </summary>
        /// <param name="users">List with "User" instances.</param>
        public CombinedRoundRobinSortition(IList<UserDto> users, IDictionary<string, object> parameters)
            : base(users, parameters)
        {
        }

        public CombinedRoundRobinSortition(IList<UserDto> users)
            : base(users, null)
        {
        }

        public CombinedRoundRobinSortition()
        {

        }
        #endregion
    }
}
