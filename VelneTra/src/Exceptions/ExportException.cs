/*
 * Wraps a caught exception with a message, keeping it as InnerException.
 */
using System;

namespace VelneTra.Exceptions
{
    public class ExportException : Exception
    {
        public ExportException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
