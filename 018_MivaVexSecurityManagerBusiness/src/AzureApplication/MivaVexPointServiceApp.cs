/*
 * Defines the Azure AD app registration for the single-tenant daemon app, which runs with
 * application permissions and certificate credentials only. Create and update both obtain the
 * certificate from the subclass first and build the full manifest with it. They send the manifest
 * through IAzureAppManager and then hand the app id to the subclass's saveServiceAppInfo hook.
 * Unlike the client app, there is no exposed API and no follow-up patch, so each operation is a
 * single manager call plus the save.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Business.Audit.Helpers;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.AzureApplication
{
    using AzureApplication = MivaVex.SecurityManager.Business.Audit.Helpers.AzureApplication;

    /// <summary>
    /// Application type: daemon app
    /// </summary>
    public abstract class MivaVexPointServiceApp : MivaVexAzureAppBase, IAzureAppDefinition
    {
        /// <summary>
        /// Base display name that subclasses extend with an environment suffix.
        /// </summary>
        protected static readonly string AppName = AppConstants.ApplicationName + " Service";

        /// <summary>
        /// Expression-bodied, so each read builds a new array. All Graph entries are application
        /// Roles. The management API lists _permission_ActivityFeed_Read and
        /// _permission_ServiceHealth_Read twice each, once as a delegated scope and once as a Role.
        /// SharePoint and Exchange Online get one Role each.
        /// </summary>
        protected override RequiredResourceAccess[] _requiredResources =>
            new[]
            {
                new RequiredResourceAccess
                {
                    ResourceAppId = _microsoftGraphApiId,
                    ResourceAccess = new[] // application permission types
                    {
                        new ResourceAccess { Id = _permission_Directory_Read_All_App.Id, Type = TypeEnum.Role },
                        new ResourceAccess { Id = _permission_Group_ReadWrite_All_App.Id, Type = TypeEnum.Role },
                        new ResourceAccess { Id = _permission_Reports_Read_All_App.Id, Type = TypeEnum.Role },
                        new ResourceAccess { Id = _permission_User_ReadWrite_All_App.Id, Type = TypeEnum.Role },
                        new ResourceAccess { Id = _permission_AuditLog_Read_All_App.Id, Type = TypeEnum.Role },
                    }
                },
                new RequiredResourceAccess
                {
                    ResourceAppId = _o365ManagementApiId,
                    ResourceAccess = new[]
                    {
                        new ResourceAccess { Id = _permission_ActivityFeed_Read.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_ServiceHealth_Read.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_ActivityFeed_Read.Id, Type = TypeEnum.Role },
                        new ResourceAccess { Id = _permission_ServiceHealth_Read.Id, Type = TypeEnum.Role },
                    }
                },
                new RequiredResourceAccess
                {
                    ResourceAppId = _sharePointApiId,
                    ResourceAccess = new[]
                    {
                        new ResourceAccess
                        {
                            Id = _permission_Sites_FullControl_All.Id,
                            Type = TypeEnum.Role // app permission types
                        }
                    }
                },
                new RequiredResourceAccess
                {
                    ResourceAppId = _office365ExchangeOnlineApiId,
                    ResourceAccess = new[]
                    {
                        new ResourceAccess
                        {
                            Id = _permission_Mail_Send_App.Id,
                            Type = TypeEnum.Role
                        }
                    }
                }
            };

        /// <summary>
        /// Display name written into the manifest on every create and update.
        /// </summary>
        public abstract string GetAppNameForCurrentEnvironment();

        /// <summary>
        /// Subclass hook for recording the registered service app id.
        /// </summary>
        protected abstract void saveServiceAppInfo(Guid tenantGuid, string appId);

        public List<string> GetResourcesList()
        {
            // One entry per resource block, in declaration order: Graph, management API,
            // SharePoint, then Exchange Online.
            return _requiredResources.Select(x => x.ResourceAppId).ToList();
        }

        /// <summary>
        /// Compared with the client manifest, this sets no SPA, no implicit grant and no exposed
        /// API; it carries only the name, permissions, links, single-tenant audience and the
        /// certificate key.
        /// </summary>
        public AzureApplication GenerateAppManifest(Guid tenantGuid, X509Certificate2 certificate)
        {
            var application = new AzureApplication
            {
                DisplayName = GetAppNameForCurrentEnvironment(),
                RequiredResourceAccess = _requiredResources,
                Info = new Info
                {
                    PrivacyStatementUrl = AppLinks.PRIVACY_POLICY_URL,
                    TermsOfServiceUrl = AppLinks.TERMS_OF_SERVICE_URL
                },
                SignInAudience = "AzureADMyOrg", // single-tenant
                Web = new Web
                {
                    HomePageUrl = AppLinks.HOME_URL
                }
            };

            var rawCertificateData = certificate.GetRawCertData();
            // The certificate hash is the custom identifier and the raw bytes are the key. KeyId
            // is a fresh Guid on each call, so every update sends a credential with a different
            // KeyId.
            application.KeyCredentials = new[]
            {
                new KeyCredential
                {
                    CustomKeyIdentifier = certificate.GetCertHash(),
                    KeyId = Guid.NewGuid(),
                    Type = "AsymmetricX509Cert",
                    Usage = "Verify",
                    Key = rawCertificateData
                }
            };

            return application;
        }

        public Task<bool> UpsertAzureApplicationLogoAsync(IHttpClientFactory client, IAzureAppManager azureAppManager,
            string objectId)
        {
            return azureAppManager.UpsertAzureServiceApplicationLogoAsync(client, objectId);
        }

        /// <summary>
        /// The certificate is obtained before the manifest is built because its key goes into
        /// KeyCredentials. The app info is saved right after creation using the returned AppId.
        /// </summary>
        public async Task<AzureApplication> CreateAzureApplicationAsync(IHttpClientFactory client,
            IAzureAppManager azureAppManager, Guid tenantGuid)
        {
            X509Certificate2 certificate = ensureCertificate(tenantGuid);
            // Before registering the app we need to ensure that we have a certificate ready and "loaded" in memory
            var application = await azureAppManager
                .CreateAzureServiceApplicationAsync(client, GenerateAppManifest(tenantGuid, certificate));
            // Uses the AppId from the created registration, not the object Id.
            saveServiceAppInfo(tenantGuid, application.AppId);

            return application;
        }

        /// <summary>
        /// The certificate is needed before the manifest is built. Unlike the client update,
        /// saveServiceAppInfo runs even when the update returns false, and that boolean is returned
        /// as is.
        /// </summary>
        public async Task<bool> UpdateAzureApplicationAsync(IHttpClientFactory client, IAzureAppManager azureAppManager,
            Guid tenantGuid, AzureApplication azureApplication)
        {
            X509Certificate2 certificate = ensureCertificate(tenantGuid);
            // Before updating we need to ensure that we have a certificate ready and "loaded" in memory
            var result = await azureAppManager.UpdateAzureServiceApplicationAsync(
                client,
                azureApplication.Id,
                GenerateAppManifest(tenantGuid, certificate));

            saveServiceAppInfo(tenantGuid, azureApplication.AppId);

            return result;
        }
    }
}
