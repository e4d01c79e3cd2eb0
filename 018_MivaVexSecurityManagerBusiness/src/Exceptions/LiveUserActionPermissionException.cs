/*
 * Obsolete API exceptions for failed user actions. The base type takes an inner exception and a
 * description that defaults to a generic failure sentence; two subclasses pass that same sentence
 * explicitly, and the unauthorized one builds its message from a fixed permissions sentence
 * followed by the caller's action text.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete]
    public class LiveUserActionPermissionException: ApiException
    {
        public LiveUserActionPermissionException(Exception innerException, string errorDescription= "There was an error while executing the selected action.") :base(errorDescription,innerException)
        {
        }

        /// <summary>
        /// This constructor leaves the message and inner exception at their defaults.
        /// </summary>
        public LiveUserActionPermissionException()
        {
        }
    }
        
    [Obsolete]
    public class UserActionInvalidUsernamePasswordException : LiveUserActionPermissionException
    {
        public UserActionInvalidUsernamePasswordException(Exception innerException) : base(innerException, "There was an error while executing the selected action.")
        {
        }
    }

    [Obsolete]
    public class UserActionErrorAccessingServerException : LiveUserActionPermissionException
    {
        public UserActionErrorAccessingServerException(Exception innerException) : base(innerException, "There was an error while executing the selected action.")
        {
        }
    }

    [Obsolete]
    public class UserActionUnauthorizedAccessException : LiveUserActionPermissionException
    {
        /// <summary>
        /// The action text is appended after the fixed sentence and its trailing space, so the
        /// caller supplies only the action part.
        /// </summary>
        public UserActionUnauthorizedAccessException(Exception innerException, string actionText) : base(innerException, "Current user has insufficient permissions. " + actionText)
        {
        }
    }
}
