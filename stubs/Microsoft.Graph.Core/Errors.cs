// Stand-in for Microsoft.Graph.Core 2.x (not served here; the README names it): the error the
// service answers with and the exception that carries it to the caller.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Serialization;

namespace Microsoft.Graph
{
    public class Error
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("message")]
        public string Message { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }

        public override string ToString()
        {
            var text = new StringBuilder();
            if (!string.IsNullOrEmpty(Code))
                text.AppendFormat("Code: {0}", Code).AppendLine();
            if (!string.IsNullOrEmpty(Message))
                text.AppendFormat("Message: {0}", Message).AppendLine();
            return text.ToString();
        }
    }

    /// <summary>The body of an error answer: { "error": { "code": ..., "message": ... } }.</summary>
    internal class ErrorResponse
    {
        [JsonPropertyName("error")]
        public Error Error { get; set; }
    }

    public class ServiceException : Exception
    {
        public ServiceException(Error error, Exception innerException = null)
            : this(error, null, default(HttpStatusCode), innerException)
        {
        }

        public ServiceException(Error error, HttpResponseHeaders responseHeaders, HttpStatusCode statusCode, Exception innerException = null)
            : base(error?.ToString(), innerException)
        {
            Error = error;
            ResponseHeaders = responseHeaders;
            StatusCode = statusCode;
        }

        public Error Error { get; }

        public HttpResponseHeaders ResponseHeaders { get; }

        public HttpStatusCode StatusCode { get; }

        /// <summary>Whether the error code is the given one, ignoring case.</summary>
        public bool IsMatch(string errorCode)
        {
            if (string.IsNullOrEmpty(errorCode))
                throw new ArgumentException("errorCode cannot be null or empty", nameof(errorCode));
            return Error != null && string.Equals(Error.Code, errorCode, StringComparison.OrdinalIgnoreCase);
        }
    }
}
