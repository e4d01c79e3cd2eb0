using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// Occurs when the Client.Context.Site.RootWeb.EnsureUser() call returns null because the user could not be resolved.
    /// </summary>
    [Obsolete]
    public class UnresolvedPrincipalException:ApiException
    {
        /// <summary>
        /// Takes no arguments, so the unresolved user's name is not in the message.
        /// </summary>
        public UnresolvedPrincipalException()
        {
        }
    }
}
