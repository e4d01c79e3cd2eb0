/*
 * Reports that a requested resource does not exist, keeping its type name and id as properties
 * beside a message built from both.
 */
using System;
using System.Runtime.Serialization;

namespace MivaVex.Point.Application.SeedWork.Exceptions
{
    [Serializable]
    public class ResourceMissingException : Exception
    {
        public string Type { get; private set; }

        public object Id { get; private set; }

        /// <summary>
        /// Builds the message by interpolating the type name and id, for example ("Order", 5) gives
        /// "Order with id (5) not found.".
        /// </summary>
        public ResourceMissingException(string resourceType, object id)
            : base($"{resourceType} with id ({id}) not found.")
        {
            Type = resourceType;
            Id = id;
        }


        protected ResourceMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
