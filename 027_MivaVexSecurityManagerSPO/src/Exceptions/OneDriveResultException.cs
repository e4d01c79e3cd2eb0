/*
 * Declares exception types that hand an error description and an inner exception to their base
 * constructors; the first two extend ApiException and are marked obsolete, while the last two
 * extend System.Exception directly.
 */
using MivaVex.SecurityManager.Base.Exceptions;
using System;
using System.Runtime.CompilerServices;

namespace MivaVex.SecurityManager.SPO.Exceptions
{
    [Obsolete]
    public class OneDriveResultNotFoundException : ApiException
    {
        public OneDriveResultNotFoundException(string errorDescription, Exception innerException) : base(errorDescription, innerException)
        {
        }

        public OneDriveResultNotFoundException() { }
    }

    [Obsolete]
    public class OneDriveUserNotFoundException : ApiException
    {
        public OneDriveUserNotFoundException(string errorDescription, Exception innerException) : base(errorDescription, innerException)
        {
        }

        public OneDriveUserNotFoundException() { }
    }

    /// <summary>
    /// Derives from Exception rather than ApiException, so a handler catching only ApiException
    /// will not catch it.
    /// </summary>
    public class OneDriveRemoveUserPermissionException : Exception
    {
        public OneDriveRemoveUserPermissionException(string errorDescription, Exception innerException) : base(errorDescription, innerException)
        {
        }

        public OneDriveRemoveUserPermissionException() { }
    }

    /// <summary>
    /// Has only the two-argument constructor, so every throw must supply both a message and an
    /// inner exception.
    /// </summary>
    public class UserCancelledException : Exception
    {
        public UserCancelledException(string exMessage, Exception exInnerException) : base(exMessage, exInnerException)
        {
        }
    }
}
