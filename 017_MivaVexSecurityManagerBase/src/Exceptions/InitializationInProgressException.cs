/*
 * Exception with a fixed try-again-later message, reported through StatusCode as HTTP 503 Service
 * Unavailable.
 */
using System.Net;

namespace MivaVex.SecurityManager.Base.Exceptions
{
    public class InitializationInProgressException : ApiException
    {
        public override HttpStatusCode StatusCode => HttpStatusCode.ServiceUnavailable;

        public InitializationInProgressException()
            : base("Application initialization is in progress. Please try again later.")
        {
        }
    }
}
