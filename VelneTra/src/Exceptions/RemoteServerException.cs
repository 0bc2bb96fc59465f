/*
 * Exception that carries a message and, unchanged, the exception that caused it.
 */
using System;

namespace VelneTra.Exceptions
{
    public class RemoteServerException : Exception
    {
        public RemoteServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
