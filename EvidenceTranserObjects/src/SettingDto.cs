/*
 * Stores one Code/Value setting for an event; Caption shows the Code.
 */
using System;
using System.Runtime.Serialization;

namespace EvidenceTranserObjects
{
    [DataContract]
    [Serializable]
    public class SettingDto : BaseDto
    {
        /// <summary>
        /// This Id hides BaseDto.Id, so code holding the object as a BaseDto reads and writes a
        /// separate value.
        /// </summary>
        [DataMember]
        public new int Id { get; set; }
        [DataMember]
        public int EventId { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string Value { get; set; }

        public override string Caption
        {
            get { return Code; }
        }
    }
}
