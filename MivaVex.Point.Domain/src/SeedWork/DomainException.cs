using System;
using System.Runtime.Serialization;

namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Base for errors raised when a domain rule refuses an operation.
    /// </summary>
    [Serializable]
    public class DomainException : Exception
    {
        public DomainException()
        {
        }

        public DomainException(string message)
            : base(message)
        {
        }

        public DomainException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DomainException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
