/*
 * Wraps a result of type T together with any exception raised while producing it; HasError checks
 * only whether Exception is set.
 */
using System;

namespace EvidenceTranserObjects
{
    public class TransferUnit<T>
    {
        public T Data { get; set; }
        public Exception Exception { get; set; }

        public TransferUnit()
        { }

        public bool HasError()
        {
            return Exception != null;
        }
    }
}
