using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// Occurs when there is an exception in ClientContext.RemovePrincipal() method call.(For clearing of SecurityGroup members).
    /// </summary>
    [Obsolete]
    public class RemovePrincipalException:ApiException
    {
        /// <summary>
        /// Gives no message or inner exception to ApiException, so callers go by the type alone.
        /// </summary>
        public RemovePrincipalException()
        {
        }
    }
}
