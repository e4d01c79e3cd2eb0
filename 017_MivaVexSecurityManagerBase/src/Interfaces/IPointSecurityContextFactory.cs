/*
 * Creates contexts from an IPrincipal or an IPointUser, with a separate elevated variant for
 * IPointUser only.
 */
using System.Security.Principal;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface IPointSecurityContextFactory
    {
        IPointSecurityContext CreateSecurityContext(IPrincipal principal);
        IPointSecurityContext CreateSecurityContext(IPointUser pointUser);
        IPointSecurityContext CreateElevatedSecurityContext(IPointUser pointUser);
    }
}
