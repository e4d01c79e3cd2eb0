using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Audit.Helpers;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;

namespace MivaVex.SecurityManager.Business.AzureApplication
{
    using AzureApplication = MivaVex.SecurityManager.Business.Audit.Helpers.AzureApplication;

    /// <summary>
    /// An Azure AD application the product registers in a tenant (the service app or the client
    /// app): its name, how it is created and updated, and the permissions it asks for.
    /// </summary>
    public interface IAzureAppDefinition
    {
        string GetAppNameForCurrentEnvironment();

        Task<AzureApplication> CreateAzureApplicationAsync(IHttpClientFactory client, IAzureAppManager azureAppManager, Guid tenantGuid);

        Task<bool> UpdateAzureApplicationAsync(IHttpClientFactory client, IAzureAppManager azureAppManager, Guid tenantGuid, AzureApplication azureApplication);

        Task<bool> UpsertAzureApplicationLogoAsync(IHttpClientFactory client, IAzureAppManager azureAppManager, string objectId);

        List<RequiredResourceAccess> GetDelegatedPermissions();

        List<RequiredResourceAccess> GetApplicationPermissions();
    }
}
