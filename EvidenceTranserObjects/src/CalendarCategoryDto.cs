/*
 * Pairs a calendar Id with a category Id; Caption returns the default ToString text, which is the
 * type's full name.
 */
using System.Runtime.Serialization;

namespace EvidenceTranserObjects
{
    public class CalendarCategoryDto :BaseDto
    {
        [DataMember]
        public int CalendarId { get; set; }
        [DataMember]
        public int CategoryId { get; set; }
        public override string Caption
        {
            get { return this.ToString(); }
        }
    }
}
