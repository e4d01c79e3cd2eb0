/*
 * Obsolete API exception for permission level failures, with an empty constructor and one that
 * wraps a description and inner exception.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;


namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete]

    public class PermissionLevelException : ApiException
    {
        public PermissionLevelException(string errorDescription, Exception innerException) : base(errorDescription,
            innerException) { }

        public PermissionLevelException() { }
    }
}
