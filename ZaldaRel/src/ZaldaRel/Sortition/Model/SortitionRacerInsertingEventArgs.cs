/*
 * Event data with an age category fixed at construction, plus a Racer and a Cancel flag that any
 * holder of the args may set.
 */
using System;
using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Model
{
    public class SortitionRacerInsertingEventArgs : EventArgs
    {
        readonly AgeCategoryDto ageCategory;
        public SortitionRacerInsertingEventArgs(AgeCategoryDto ageCategory)
        {
            this.ageCategory = ageCategory;
        }

		/// <summary>
		/// Gibt an ob der neu eingefügte Racer behalten wird
		/// </summary>
		public bool Cancel { get; set; }

        public AgeCategoryDto AgeCategory
        {
            get { return ageCategory; }
        }

        public UserDto Racer { get; set; }
    }
}
