/*
 * Defines an ApplicationException subtype that passes its code string as the message and can wrap
 * an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace ZaldaRel.Sortition.Exceptions
{
    public class BadSortitionConfigurationException:ApplicationException
    {
        // constructor
        public BadSortitionConfigurationException(string code) : base(code) { }
        public BadSortitionConfigurationException(string code, Exception inner) : base(code, inner) { }
        /// <summary>
        /// Used when the exception is rebuilt from serialized data.
        /// </summary>
        protected BadSortitionConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
