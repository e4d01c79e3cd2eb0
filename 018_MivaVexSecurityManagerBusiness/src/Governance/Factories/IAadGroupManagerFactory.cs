/*
 * Creates an IAadGroupManager from an authentication context and a security context supplied on
 * each call.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Business.Governance.Factories
{
    public interface IAadGroupManagerFactory
    {
        IAadGroupManager Create(IPointAuthenticationContext authenticationContext, IPointSecurityContext pointSecurityContext);
    }
}
