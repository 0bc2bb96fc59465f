/*
 * Links an age category to a weight category by their Ids; Caption is the default ToString text,
 * which is the type's full name.
 */
using System.Runtime.Serialization;

namespace EvidenceTranserObjects
{
    [DataContract]
    public class AgeCategoryWeightCategoryDto : BaseDto
    {
        [DataMember]
        public int AgeCategoryId { get; set; }
        [DataMember]
        public int WeightCategoryId { get; set; }

        public override string Caption
        {
            get { return this.ToString(); }
        }
    }
}
