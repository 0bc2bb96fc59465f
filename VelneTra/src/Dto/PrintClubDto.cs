/*
 * Carries a club's id, name, assigned users and a map of sortition infos keyed by int, and exposes
 * the club name as the inherited Caption.
 */
using System.Collections.Generic;
using EvidenceTranserObjects;

namespace VelneTra.Dto
{
	public class PrintClubDto : BaseDto
	{
		public string ClubId { get; set; }
		public string ClubName { get; set; }
		public IList<UserDto> AssignedUsers { get; set; }

		public IDictionary<int, SortitionInfo> AssignedSortitions
		{
			get { return assignedSortitions; }
			set { assignedSortitions = value; }
		}

		/// <summary>
		/// Starts as an empty dictionary, so the property is non-null until a caller assigns
		/// something else.
		/// </summary>
		private IDictionary<int, SortitionInfo> assignedSortitions = new Dictionary<int, SortitionInfo>();

        public override string Caption
        {
            get
            {
                return ClubName;
            }
        }
	}
}
