/*
 * Describes an age category with an age range, gender and weight categories, and gives it identity
 * and ordering. Two instances are equal when their Id matches; otherwise they sort by AgeFrom. The
 * equality operators handle references and nulls, then call Equals, while the ordering operators
 * all call the generic CompareTo. Sorting through the non-generic IComparable also requires both
 * categories to share the same Gender.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvidenceTranserObjects
{
     [DataContract]
     [Serializable]
    public class AgeCategoryDto : BaseDto, IComparable<AgeCategoryDto>, IComparable
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public int AgeFrom { get; set; }
        [DataMember]
        public int AgeTo { get; set; }
        [DataMember]
        public string Gender { get; set; }
        [DataMember]
        public string CategoryCode { get; set; }
        [DataMember]
        public bool Persist { get; set; }
        /// <summary>
        /// The attribute sits on the field rather than the property, so the serializer reads and
        /// writes this list directly.
        /// </summary>
        [DataMember]
        private List<WeightCategoryDto> weightCategories = new List<WeightCategoryDto>(0);
        public List<WeightCategoryDto> WeightCategories { get { return weightCategories; } set { weightCategories = value;} }

        public override string Caption
        {
            get
            {
                return Name;
            }
        }

         /// <summary>
         /// Gender defaults to "M". Data-contract deserialization does not run this constructor, so
         /// deserialized instances hold only what the data supplies.
         /// </summary>
         public AgeCategoryDto()
        {
            Name = string.Empty;
            Description = string.Empty;
            Gender = "M";

        }

         /// <summary>
         /// Only the exact type and the Id count, so two unsaved instances that both still have Id
         /// 0 are equal.
         /// </summary>
         public override bool Equals(object obj)
         {
             if (obj == null || GetType() != obj.GetType())
             {
                 return false;
             }

             return this.Id == ((AgeCategoryDto)obj).Id;
         }

         public override int GetHashCode()
         {

             return this.Id;
            
         }

         /// <summary>
         /// The same Id gives 0; otherwise the higher AgeFrom sorts later, e.g. AgeFrom 15 against
         /// 10 gives 1.
         /// </summary>
         public int CompareTo(AgeCategoryDto that)
         {
             if (this.Equals(that)) return 0;
             if (this.AgeFrom > that.AgeFrom) return 1;
             return -1;

         }

         /// <summary>
         /// Generic sorts such as List&lt;AgeCategoryDto&gt;.Sort go through the generic CompareTo
         /// and skip this Gender check.
         /// </summary>
         int IComparable.CompareTo(object other)
         {
             AgeCategoryDto that = other as AgeCategoryDto;
             if (!this.Gender.Equals(that.Gender)) throw new ArgumentException("Cannot compare categories with different Gender");

             return CompareTo((AgeCategoryDto)other);

         }

         public static bool operator ==(AgeCategoryDto me, AgeCategoryDto other)
         {
             if (object.ReferenceEquals(me, other)) return true;

             if ((object)me == null || (object)other == null) return false;

             return me.Equals(other);
         }
         public static bool operator !=(AgeCategoryDto me, AgeCategoryDto other)
         {
             return (!(me == other));
         }

         public static bool operator >(AgeCategoryDto me, AgeCategoryDto other)
         {
             return me.CompareTo(other) > 0;

         }

         public static bool operator <(AgeCategoryDto me, AgeCategoryDto other)
         {
             return me.CompareTo(other) < 0;
         }

         public static bool operator >=(AgeCategoryDto me, AgeCategoryDto other)
         {
             return me.CompareTo(other) >= 0;
         }

         public static bool operator <=(AgeCategoryDto me, AgeCategoryDto other)
         {
             return me.CompareTo(other) <= 0;
         }

    }
}
