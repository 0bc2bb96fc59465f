/*
 * Represents a person with personal data, club and gender, plus the age category, weight category,
 * order and sortition numbers assigned for an event. Caption and UserDescription build display
 * text from the names and birth year, and Age derives the current age from DateOfBirth. Copy
 * builds a new instance member by member. Equality and hashing use Id only, as in the category
 * DTOs.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;


namespace EvidenceTranserObjects
{
    [DataContract]
    [Serializable]
    public class UserDto : BaseDto
    {
        /// <summary>
        /// Only members marked [DataMember] take part in data-contract serialization, so this Id
        /// and the event-specific members below are left out of it.
        /// </summary>
        private int userRegistrationId;
        public int UsersRegistrationId
        {
            get { return userRegistrationId; }
            set { userRegistrationId = value; }
        }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public DateTime? DateOfBirth { get; set; }
        [DataMember]
        public string Club { get; set; }
        [DataMember]
        public int ClubId { get; set; }
        [DataMember]
        public string Gender { get; set; }
        public int EventAgeCategoryId { get; set; }
        public string EventAgeCategory { get; set; }
        public int EventWeightCategoryId { get; set; }
        public string EventWeightCategory { get; set; }
        public int? Order { get; set; }
        public int SortitionNumber { get; set; }
        public int CalculatedSortitionNumber { get; set; }

        public double Weight { get; set; }
        
        
        
        public override string Caption
        {
            get
            {
                // With an empty FirstName the caption is LastName alone rather than "LastName,
                // FirstName".
                string s =  LastName;
                if (!String.IsNullOrEmpty(FirstName)) s = s + ", " + FirstName;
                return s;
            }
        }

        public int? Age
        {
            get
            {
                // Uses local DateTime.Now, so the result can change between calls, for example
                // across a birthday.
                if (DateOfBirth.HasValue) return CalculateAge(DateOfBirth.Value, DateTime.Now);
                else return null;
            }
        }

        public string UserDescription
        {
            get
            {
                // Produces "LastName, FirstName, Year", dropping the name part when FirstName is
                // empty and the year part when DateOfBirth is null.
                StringBuilder sb = new StringBuilder(LastName);
                if (!string.IsNullOrEmpty(FirstName))
                {
                    sb.Append(", ");
                    sb.Append(FirstName);
                }
                if (DateOfBirth.HasValue)
                {
                    sb.Append(", ");
                    sb.Append(DateOfBirth.Value.Year);
                }

                return sb.ToString();
            }
        }

        public UserDto()
        {
            FirstName = string.Empty;
            LastName = string.Empty;
            Club = string.Empty;
        }

        /// <summary>
        /// A birthday on day 15 of month 6, checked on day 14 of month 6 with a year difference of
        /// 20, gives 20 - 1 = 19. A 29 February birthday counts as reached only from 1 March in
        /// non-leap years.
        /// </summary>
        private int CalculateAge(DateTime birthDate, DateTime now)
        {
            // Calculate the age.
            int age = now.Year - birthDate.Year;

            // Subtract a year if the birthday has not yet occurred this year
            if (now.Month < birthDate.Month ||
                (now.Month == birthDate.Month && now.Day < birthDate.Day))
                age--;

            return age;
        }

       
        /// <summary>
        /// The copy's members are set one by one from this object. They are strings or value types,
        /// so the two objects share no mutable state.
        /// </summary>
        public UserDto Copy()
        {
            UserDto copy = new UserDto();
            copy.Id = this.Id;
            copy.UsersRegistrationId = this.UsersRegistrationId;    
            copy.FirstName = this.FirstName;
            copy.LastName = this.LastName;
            copy.DateOfBirth = this.DateOfBirth;
            copy.Club = this.Club;
            copy.ClubId = this.ClubId;
            copy.Gender = this.Gender;
            copy.EventAgeCategoryId = this.EventAgeCategoryId;
            copy.EventAgeCategory = this.EventAgeCategory;
            copy.EventWeightCategoryId = this.EventWeightCategoryId;
            copy.EventWeightCategory = this.EventWeightCategory;
            copy.Order = this.Order;
            copy.SortitionNumber = this.SortitionNumber;
            copy.CalculatedSortitionNumber = this.CalculatedSortitionNumber;
            
            return copy;
        }

         /// <summary>
         /// Matches only on the exact type and the Id, so two new users with Id 0 are equal;
         /// GetHashCode returns Id to stay consistent with this.
         /// </summary>
         public override bool Equals(object obj)
         {
             if (obj == null || GetType() != obj.GetType()) return false;
             return this.Id == ((UserDto)obj).Id;
         }

         public override int GetHashCode()
         {

             return this.Id;

         }

    }
}
