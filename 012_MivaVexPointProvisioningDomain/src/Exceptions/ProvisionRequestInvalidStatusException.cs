/*
 * Serializable DomainException subtype carrying only a message; it adds no state or logic beyond
 * what DomainException provides.
 */
using System;
using System.Runtime.Serialization;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.Exceptions
{
    [Serializable]
    public class ProvisionRequestInvalidStatusException : DomainException
    {
        public ProvisionRequestInvalidStatusException(string msg)
            : base(msg)
        {

        }

        /// <summary>
        /// Needed for serialization: rebuilds the exception from SerializationInfo by delegating to
        /// the matching DomainException constructor.
        /// </summary>
        protected ProvisionRequestInvalidStatusException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
