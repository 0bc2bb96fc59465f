/*
 * Describes a weight category with a name, optional WeightFrom and WeightTo bounds, an optional
 * calendar Id and a Persist flag; Name and Description start as empty strings.
 */
using System.Runtime.Serialization;


namespace EvidenceTranserObjects
{
    public class WeightCategoryDto : BaseDto
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public int? WeightFrom { get; set; }
        [DataMember]
        public int? WeightTo { get; set; }
        [DataMember]
        public bool Persist { get; set; }
        [DataMember]
        public int? CalendarId { get; set; }

        public override string Caption
        {
            get { return Name; }
        }

        public WeightCategoryDto()
        {
            Name = string.Empty;
            Description = string.Empty;
        }

        /// <summary>
        /// Because equality uses the exact type and the Id, List operations such as Contains and
        /// Remove on AgeCategoryDto.WeightCategories match categories by Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            return this.Id == ((WeightCategoryDto)obj).Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }


    }
}
