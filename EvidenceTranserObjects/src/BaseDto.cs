/*
 * Abstract base of the DTO classes, giving each an integer Id and requiring a display Caption.
 */
using System;
using System.Runtime.Serialization;

namespace EvidenceTranserObjects
{
    [DataContract]
    [Serializable]
    public abstract class BaseDto
    {
        [DataMember]
        public int Id { get; set; }
        public abstract string Caption { get; }
    }


}
