/*
 * Assigns a diploma to a calendar by Id, with nullable OrderFrom and OrderTo bounds and a Text
 * value; Caption falls back to the default ToString text.
 */
using System.Runtime.Serialization;

namespace EvidenceTranserObjects
{
    [DataContract]
    public class CalendarDiplomaDto : BaseDto
    {
        [DataMember]
        public int CalendarId { get; set; }
        [DataMember]
        public int DiplomaId { get; set; }
        [DataMember]
        public int? OrderFrom { get; set; }
        [DataMember]
        public int? OrderTo { get; set; }
        [DataMember]
        public string Text { get; set; }

        public override string Caption
        {
            get { return this.ToString(); }
        }
    }
}
