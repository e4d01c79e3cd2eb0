using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// Occurs when the supplied user is not a site admin.
    /// </summary>
    [Obsolete]
    public class UserNotASiteAdministratorException : ApiException
    {
        /// <summary>
        /// The fixed message does not name the user who was checked.
        /// </summary>
        public UserNotASiteAdministratorException() : base("This user is not a site admin.")
        {
        }
    }
}
