using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Audit.Helpers;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;

namespace MivaVex.SecurityManager.Business.AzureApplication
{
    using AzureApplication = MivaVex.SecurityManager.Business.Audit.Helpers.AzureApplication;

    /// <summary>
    /// The Microsoft Graph calls that register an application in a tenant and give it the
    /// tenant-wide (admin) consent to its permissions.
    /// </summary>
    public interface IAzureAppManager
    {
        /// <summary>
        /// The tenant's application with the given display name, or null when there is none.
        /// </summary>
        Task<AzureApplication> GetAzureApplicationByNameAsync(IHttpClientFactory client, string displayName);

        Task<AzureApplication> CreateAzureServiceApplicationAsync(IHttpClientFactory client, AzureApplication application);

        /// <summary>
        /// Patches the application (by its object id) with the non-null properties given; false
        /// when Graph refuses the patch.
        /// </summary>
        Task<bool> UpdateAzureServiceApplicationAsync(IHttpClientFactory client, string objectId, AzureApplication application);

        Task<bool> UpsertAzureServiceApplicationLogoAsync(IHttpClientFactory client, string objectId);

        Task GrantAdminConsentAsync(IHttpClientFactory client, string appId, List<RequiredResourceAccess> delegatedPermissions, List<RequiredResourceAccess> applicationPermissions);
    }
}
