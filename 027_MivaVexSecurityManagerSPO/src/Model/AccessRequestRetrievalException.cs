/*
 * Obsolete ApiException subtype that wraps a caught exception, keeping its message or taking a
 * supplied one.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.SPO.Model
{
    [Obsolete]
    public class AccessRequestRetrievalException : ApiException
    {
        public AccessRequestRetrievalException() : base()
        {
        }

        /// <summary>
        /// Reuses the inner exception's message; a null argument throws NullReferenceException
        /// here.
        /// </summary>
        public AccessRequestRetrievalException(Exception occuredException) : base(
            occuredException.Message, occuredException)
        {
        }

        public AccessRequestRetrievalException(string message, Exception occurredException) : base(message,
            occurredException)
        {
        }
    }
}
