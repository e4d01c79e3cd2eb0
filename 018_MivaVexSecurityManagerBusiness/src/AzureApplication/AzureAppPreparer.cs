using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;

namespace MivaVex.SecurityManager.Business.AzureApplication
{
    using AzureApplication = MivaVex.SecurityManager.Business.Audit.Helpers.AzureApplication;

    /// <summary>
    /// Makes an application of the product ready in a tenant with the admin's token: created when
    /// the tenant has none of its name, else updated to the current manifest; then its logo is set
    /// and the admin consents to its permissions for the whole tenant.
    /// </summary>
    public class AzureAppPreparer
    {
        private readonly IAzureAppDefinition _appDefinition;
        private readonly Guid _tenantGuid;
        private readonly IAccessTokenRetriever _accessTokenRetriever;

        public AzureAppPreparer(IAzureAppDefinition appDefinition, Guid tenantGuid, IAccessTokenRetriever accessTokenRetriever)
        {
            _appDefinition = appDefinition;
            _tenantGuid = tenantGuid;
            _accessTokenRetriever = accessTokenRetriever;
        }

        public async Task PrepareAzureServiceApplication()
        {
            IHttpClientFactory client = new GraphHttpClientFactory();
            IAzureAppManager azureAppManager = new AzureAppManager(_accessTokenRetriever.GetAccessToken());

            AzureApplication application = await azureAppManager.GetAzureApplicationByNameAsync(client, _appDefinition.GetAppNameForCurrentEnvironment());
            if (application == null)
            {
                application = await _appDefinition.CreateAzureApplicationAsync(client, azureAppManager, _tenantGuid);
            }
            else if (!await _appDefinition.UpdateAzureApplicationAsync(client, azureAppManager, _tenantGuid, application))
            {
                throw new Exception($"Unable to update the Azure application '{application.DisplayName}'.");
            }

            await _appDefinition.UpsertAzureApplicationLogoAsync(client, azureAppManager, application.Id);

            await azureAppManager.GrantAdminConsentAsync(client, application.AppId, _appDefinition.GetDelegatedPermissions(), _appDefinition.GetApplicationPermissions());
        }
    }
}
