/*
 * Declares an exception that either wraps a caught error with a description or carries neither.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class LoadUsersWithPrivilegedAccessChildrenException : Exception
    {
        public LoadUsersWithPrivilegedAccessChildrenException(string errorDescription, Exception innerException) : base(errorDescription, innerException)
        {
        }

        /// <summary>
        /// Message and inner exception stay at the base Exception defaults.
        /// </summary>
        public LoadUsersWithPrivilegedAccessChildrenException()
        {
        }
    }
}
