/*
 * Declares creating an IPermissionsService from an IPointAuthenticationContext and an
 * IPointSecurityContext, both supplied on each call.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Business.Services.Factories
{
    public interface IPermissionsServiceFactory
    {
        IPermissionsService Create(IPointAuthenticationContext authenticationContext, IPointSecurityContext pointSecurityContext);
    }
}
