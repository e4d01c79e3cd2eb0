/*
 * Defines the exceptions the report client throws, each exposing an HTTP status code through the
 * overridden StatusCode. The client throws the connection-failure type when the transport fails,
 * the unauthorized type for 401 or 403 responses, and the base type with the response's own status
 * for any other error.
 */
using System;
using System.Net;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.Point.Voyager.Exceptions
{
    public class VoyagerServiceException : ApiException
    {
        public override HttpStatusCode StatusCode { get; }

        public VoyagerServiceException(string message, HttpStatusCode statusCode, Exception innerException = null) : base(message, innerException)
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// This constructor never sets StatusCode, so it keeps its default of zero unless a
        /// subclass overrides the property, as the unauthorized type does.
        /// </summary>
        public VoyagerServiceException(string message) : base(message)
        {
        }
    }

    public class VoyagerConnectionFailureException : VoyagerServiceException
    {
        public VoyagerConnectionFailureException(Exception innerException) : base("The analytics module connection has failed",
            HttpStatusCode.ServiceUnavailable, innerException)
        {
        }
    }

    public class VoyagerConnectionUnauthorizedException : VoyagerServiceException
    {
        public override HttpStatusCode StatusCode => HttpStatusCode.Unauthorized;
        public VoyagerConnectionUnauthorizedException() : base("The analytics module connection is unauthorized") { }
    }
}
