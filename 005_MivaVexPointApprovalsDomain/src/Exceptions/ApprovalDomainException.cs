/*
 * Defines an exception for the approvals domain that derives from DomainException and hands every
 * message, inner exception or serialization data directly to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.Exceptions
{
    [Serializable]
    public class ApprovalDomainException : DomainException
    {
        public ApprovalDomainException()
        {
        }

        public ApprovalDomainException(string message)
            : base(message)
        {
        }

        public ApprovalDomainException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
         
        /// <summary>
        /// Rebuilds the exception from serialized data together with the Serializable attribute; it
        /// is protected, so only deserialization or subclasses reach it.
        /// </summary>
        protected ApprovalDomainException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {      
        }
    }
}
