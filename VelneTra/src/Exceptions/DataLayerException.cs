/*
 * Exception that wraps a caught inner exception together with a message.
 */
using System;

namespace VelneTra.Exceptions
{
    public class DataLayerException : Exception
    {
        public DataLayerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
