/*
 * Takes no arguments, so every instance has the same fixed message, and it is reported through
 * StatusCode as HTTP 401 Unauthorized.
 */
using System.Net;

namespace MivaVex.SecurityManager.Base.Exceptions
{
    public class CurrentUserWithInsufficientPermissionsException : ApiException
    {
        public CurrentUserWithInsufficientPermissionsException() : base("The current user has insufficient permissions to perform this action.")
        {
        }
        public override HttpStatusCode StatusCode => HttpStatusCode.Unauthorized;
    }
}
