using System;
using System.Net;

namespace MivaVex.SecurityManager.Base.Exceptions
{
    /// <summary>
    /// Thrown when an API error occurs.
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// This class always returns false, so a plain ApiException is never marked verbose.
        /// Derived errors must override this property to opt in.
        /// </summary>
        public virtual bool IsVerbose => false;

        /// <summary>
        /// Instances of this class itself always map to 400 Bad Request. More specific errors
        /// override this property to report another status.
        /// </summary>
        public virtual HttpStatusCode StatusCode => HttpStatusCode.BadRequest;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiException"/> class.
        /// </summary>
        public ApiException() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiException"/> class.
        /// </summary>
        /// <param name="exceptionMessage">A message that describes the error.</param>
        public ApiException(string exceptionMessage) : base(exceptionMessage) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiException"/> class.
        /// </summary>
        /// <param name="exceptionMessage">A message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If innerException is not null, the current exception is raised in a catch block that handles the inner exception.</param>
        public ApiException(string exceptionMessage, Exception innerException) : base(exceptionMessage, innerException) { }
    }
}
