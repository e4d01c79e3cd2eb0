/*
 * Resolves the SharePoint root URL for an authentication context, asynchronously.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.SPO.Tenants;

public interface ITenantPropertiesCache
{
    Task<string> GetSharePointRootUrl(IPointAuthenticationContext pointAuthenticationContext);
}
