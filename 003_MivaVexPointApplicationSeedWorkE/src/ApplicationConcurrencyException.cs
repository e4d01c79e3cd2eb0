/*
 * Signals a failed update of an aggregate because of a concurrency conflict, naming the aggregate
 * and its id in the message; since it derives from DomainException, handlers for domain errors
 * also catch it.
 */
using MivaVex.Point.Domain.SeedWork;
using System;
using System.Runtime.Serialization;

namespace MivaVex.Point.Application.SeedWork.Exceptions
{
    [Serializable]
    public class ApplicationConcurrencyException : DomainException
    {
        public ApplicationConcurrencyException(string aggregateName, object id)
            : base(
                $"There was a concurrency issue while updating the {aggregateName} aggregate with id {id}"
                ) { }

        /// <summary>
        /// Deserialization constructor that passes the serialized state to the base exception.
        /// </summary>
        protected ApplicationConcurrencyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
