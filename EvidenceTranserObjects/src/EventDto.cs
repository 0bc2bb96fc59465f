/*
 * Carries an event's name, contacts, date range, deadline, location, mat and calendar-day counts,
 * and the age categories, logged-in age categories and calendar diplomas that belong to it.
 * Optional values are nullable, so null means unset rather than a default number or flag. The
 * constructor fills only Name and ContactMail, with empty strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvidenceTranserObjects
{
    [DataContract]
    [Serializable]
    public class EventDto : BaseDto
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ContactMail { get; set; }

        [DataMember]
        public string Contact { get; set; }
        [DataMember]
        public DateTime? DateFrom { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public DateTime? DeadLine { get; set; }

        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public int? LocationId { get; set; }

        [DataMember]
        public int? CalendarDays { get; set; }

        [DataMember]
        public int? NumberOfMats { get; set; }

        [DataMember]
        public bool? EnableQrCodeReader { get; set; }

        [DataMember]
        public bool? MoreAgeCategoriesEnabled { get; set; }
        
        /// <summary>
        /// These lists are serialized through their properties, not these fields. Each list starts
        /// empty in a constructed object, and the setters accept any list, including null.
        /// </summary>
        private IList<AgeCategoryDto> loggedInAgeCategories = new List<AgeCategoryDto>(0);
        private IList<AgeCategoryDto> ageCategories = new List<AgeCategoryDto>(0);

        private IList<CalendarDiplomaDto> diplomas = new List<CalendarDiplomaDto>(0);
        [DataMember]
        public IList<CalendarDiplomaDto> Diplomas
        {
            get
            {
                return diplomas;
            }
            set
            {
                diplomas = value;
            }
        }

        /// <summary>
        /// Callers get the stored list itself, so adding to it changes this event's collection.
        /// </summary>
        [DataMember]
        public IList<AgeCategoryDto> AgeCategories { get { return ageCategories; } set { ageCategories = value; } }
        [DataMember]
        public IList<AgeCategoryDto> LoggedInAgeCategories { get { return loggedInAgeCategories; } set { loggedInAgeCategories = value; } }
        public override string Caption
        {
            get
            {
                return Name;
            }
        }
        public EventDto()
        {
            Name = string.Empty;
            ContactMail = string.Empty;
        }


    }
}
