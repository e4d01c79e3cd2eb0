/*
 * Declares whether a principal, given by login name or ClientPrincipal, should be ignored, and
 * detects sharing-links groups.
 */
using MivaVex.SecurityManager.Base.Model;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface ISystemPrincipalsService
    {
        bool ShouldIgnorePrincipal(string loginName);
        bool ShouldIgnorePrincipal(ClientPrincipal principal);
        bool IsSharingLinksGroup(string loginName);
    }
}
