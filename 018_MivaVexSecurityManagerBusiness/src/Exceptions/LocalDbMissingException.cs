/*
 * Exception for a missing local database; with no access modifier the class is internal, and it
 * derives straight from Exception instead of ApiException.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    class LocalDbMissingException : Exception
    {
        public LocalDbMissingException(string message, Exception innerException) : base(message, innerException) { }

        public LocalDbMissingException(string message) : base(message) { }
    }
}
