/*
 * Connects a tenant by preparing its Azure service and client applications, its database record,
 * its Teams app and its audit-log subscription, all synchronously with the admin access token
 * given to the constructor. GetTenantInfo builds a ConnectedTenantInfo from Graph organization
 * data and the caller's options. InstallApp takes such an object and runs ensureConnectedTenants
 * and then ensureAuditCollection. Each of the four steps is announced through the progress
 * notifier, always with state InProgress, before its blocking work starts. Async calls are waited
 * on with GetAwaiter().GetResult(), so a failure surfaces as the original exception, not an
 * AggregateException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Graph;
using MivaVex.SecurityManager.Base.Caching;
using MivaVex.SecurityManager.Base.DTO.Tenant;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Base.Utils;
using MivaVex.SecurityManager.Business.AzureApplication;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Database;
using MivaVex.SecurityManager.Business.Installation;
using MivaVex.SecurityManager.Business.Security;
using MivaVex.SecurityManager.Business.TeamsApp;
using MivaVex.SecurityManager.SPO.AzureApplication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Business.TenantConnection
{
    public class PaaSTenantConnectionManager
    {
        private readonly IAzureKeyVaultManager _azureKeyVaultManager;
        private readonly IPersistedSystemJobRepository _persistedSystemJobRepository;
        private readonly IFileStorageRepository _fileStorageRepository;
        private readonly IValidAudiencesService _validAudiencesService;
        private readonly IConnectTenantProgressNotifier _connectTenantProgressNotifier;

        public string BootstrapAppId { get; }
        /// <summary>
        /// Delegated admin token that is wrapped in a PaaSTenantConnectionAccessTokenRetriever for
        /// both Azure app preparers and for the Graph call in GetTenantInfo.
        /// </summary>
        public string AccessToken { get; }
        public string RedirectUrl { get; }

        public PaaSTenantConnectionManager(
            string accessToken,
            string redirectUrl,
            string bootstrapAppId,
            IAzureKeyVaultManager azureKeyVaultManager,
            IPersistedSystemJobRepository persistedSystemJobRepository,
            IFileStorageRepository fileStorageRepository,
            IValidAudiencesService validAudiencesService,
            IConnectTenantProgressNotifier connectTenantProgressNotifier)
        {
            AccessToken = accessToken;
            RedirectUrl = redirectUrl;
            _azureKeyVaultManager = azureKeyVaultManager;
            _persistedSystemJobRepository = persistedSystemJobRepository;
            _fileStorageRepository = fileStorageRepository;
            _validAudiencesService = validAudiencesService;
            _connectTenantProgressNotifier = connectTenantProgressNotifier;
            BootstrapAppId = bootstrapAppId;
        }

        /// <summary>
        /// Returns Success whenever it returns at all, because a failing step throws instead;
        /// nothing done by earlier steps is undone here. The audit step runs last and waits for the
        /// service application prepared in the first step.
        /// </summary>
        public InstallationResult InstallApp(ConnectedTenantInfo tenantInfo)
        {
            ensureConnectedTenants(tenantInfo);
            ensureAuditCollection(tenantInfo);
            return InstallationResult.Success;
        }

        private void ensureConnectedTenants(ConnectedTenantInfo tenantInfo)
        {
            // One DTO instance is reused for steps 1 to 3, with only ProgressMessage changed
            // before each notification.
            ConnectingTenantProgressDTO preparationProgress = new ConnectingTenantProgressDTO { ProgressState = ProgressActionStateEnum.InProgress };

            string applicationIdUriHostname = getApplicationIdUriHostname();

            // Prepare Azure Service App
            var retrieverWrapper = new PaaSTenantConnectionAccessTokenRetriever(tenantInfo.TenantGuid, tenantInfo.AdminAccount, AccessToken);
            MivaVexPointPaaSServiceApp serviceApp = new MivaVexPointPaaSServiceApp(_azureKeyVaultManager, BootstrapAppId);
            // Both preparers share retrieverWrapper, so the service and client applications are
            // set up with the constructor's admin token and the same BootstrapAppId.
            AzureAppPreparer azureAppPreparer = new AzureAppPreparer(serviceApp, tenantInfo.TenantGuid, retrieverWrapper);
            preparationProgress.ProgressMessage = "Preparing service application (1/4)";
            _connectTenantProgressNotifier.NotifyConnectTenantProgress(preparationProgress);
            azureAppPreparer.PrepareAzureServiceApplication().GetAwaiter().GetResult();

            //Prepare Azure Client app
            MivaVexPointPaaSClientApp clientApp = new MivaVexPointPaaSClientApp(
                new[] { RedirectUrl },
                applicationIdUriHostname,
                _azureKeyVaultManager,
                BootstrapAppId);
            // The client app's only redirect URL is RedirectUrl, and the host of its application
            // ID URI is the authority of that URL.
            AzureAppPreparer clientAppPreparer = new AzureAppPreparer(clientApp, tenantInfo.TenantGuid, retrieverWrapper);
            preparationProgress.ProgressMessage = "Preparing client application (2/4)";
            _connectTenantProgressNotifier.NotifyConnectTenantProgress(preparationProgress);
            clientAppPreparer.PrepareAzureServiceApplication().GetAwaiter().GetResult();

            // finally ensure connected tenants once both Apps are created on target environment
            DatabaseInitializer db = new DatabaseInitializerFactory().FromConnectionString(AppProperties.ConnectionString);
            // The tenant goes in as a single-item list, and this runs only after both Azure
            // applications were prepared without throwing.
            db.DbInstallation.EnsureConnectedTenants(
                new List<ConnectedTenantInfo>
                {
                    tenantInfo
                }
            );

            // configure Teams Application
            var guid = new Guid(AzureApplicationCertificateCache.Instance.GetAppClientId(tenantInfo.TenantGuid));
            // The tenant's client id is read from the certificate cache and parsed with new Guid,
            // which throws for a null or non-GUID value. GenerateApplicationUriId must yield an
            // absolute URI, or the Uri constructor throws.
            Uri customAppIdUri = new Uri(clientApp.GenerateApplicationUriId(guid));
            TeamsAppManifestPreparer teamsAppManifestPreparer = new TeamsAppManifestPreparer(_fileStorageRepository);
            preparationProgress.ProgressMessage = "Preparing Teams application (3/4)";
            _connectTenantProgressNotifier.NotifyConnectTenantProgress(preparationProgress);
            // The manifest gets the redirect's scheme and authority as its base address, the
            // client id, and the custom application ID URI.
            teamsAppManifestPreparer.SetUpTeamsAppManifest(getTeamsAppUri(), guid, customAppIdUri).GetAwaiter().GetResult();

            // The URI written into the Teams manifest is also registered as an additional valid
            // audience, keeping the two in step.
            _validAudiencesService.AddAdditionalValidAudience(customAppIdUri.ToString());

            // enable groups/teams sync jobs so they are done ASAP
            _persistedSystemJobRepository.EnableSystemJob(PersistedJobTypeEnum.GraphGroupsSync);
        }

        /// <summary>
        /// Keeps only the scheme and authority, dropping path, query and fragment. A redirect on
        /// port 8443 keeps ':8443' in the result, while on https's default port 443 the port is
        /// left out.
        /// </summary>
        private Uri getTeamsAppUri()
        {
            Uri customUri = new Uri(RedirectUrl);
            return new Uri(customUri.Scheme + "://" + customUri.Authority);
        }

        /// <summary>
        /// Authority includes the port only when it is not the scheme's default, so a redirect on
        /// port 8443 gives host:8443 and one on 443 under https gives just the host.
        /// </summary>
        private string getApplicationIdUriHostname()
        {
            Uri customUri = new Uri(RedirectUrl);
            return customUri.Authority;
        }

        /// <summary>
        /// Step 4 is announced before the fixed 30-second sleep, so progress shows it during the
        /// wait. The sleep blocks the calling thread every time, even when the permissions are
        /// already active.
        /// </summary>
        private void ensureAuditCollection(ConnectedTenantInfo connectedTenant)
        {
            ConnectingTenantProgressDTO auditCollectionSetupProgress = new ConnectingTenantProgressDTO
            {
                ProgressState = ProgressActionStateEnum.InProgress,
                ProgressMessage = "Configuring audit logs (4/4)"
            };

            _connectTenantProgressNotifier.NotifyConnectTenantProgress(auditCollectionSetupProgress);

            // Wait for 30 seconds for newly created service application permissions to take effect
            Thread.Sleep(30_000);

            // Uses the back-end app-only context for this tenant rather than the admin token held
            // by this class.
            ManagementApiHelper helper = new ManagementApiHelper(
                connectedTenant.TenantGuid,
                PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(
                    connectedTenant.TenantGuid)
                );

            // When the check reports failure, the helper's recorded exception is rethrown if there
            // is one; otherwise a generic Exception is raised. Either way, InstallApp never
            // returns while the audit subscription is unconfirmed.
            if (!helper.CheckSubscriptionsWithRetryAsync(0).GetAwaiter().GetResult())
            {
                if (helper.LastSubscriptionCheckException != null)
                {
                    throw helper.LastSubscriptionCheckException;
                }
                else
                {
                    throw new Exception("Unable to start a Microsoft 365 Management Activity API subscription.");
                }
            }
        }

        /// <summary>
        /// Opens a new database initializer on each call. First throws InvalidOperationException
        /// when no connected tenant has this GUID.
        /// </summary>
        public ConnectedTenantInfo GetExistingTenantInfo(Guid tenantGuid)
        {
            DatabaseInitializer db = new DatabaseInitializerFactory().FromConnectionString(AppProperties.ConnectionString);
            return db.DbInstallation.GetConnectedTenants().First(t => t.TenantGuid == tenantGuid);
        }

        /// <summary>
        /// Reads the organization's display name and its initial and default domains through Graph
        /// with the admin token, then combines them with the caller's options; nothing is persisted
        /// here. Its TenantGuid and AdminAccount are what ensureConnectedTenants later uses to wrap
        /// the token.
        /// </summary>
        public ConnectedTenantInfo GetTenantInfo(Guid tenantGuid, string adminUserName, bool scanOneDrive, bool protectOneDrivePrivacy, bool storeAuditLogs, bool protectUserPrivacy)
        {
            PaaSTenantConnectionAccessTokenRetriever tokenRetriever = new PaaSTenantConnectionAccessTokenRetriever(tenantGuid, adminUserName, AccessToken);
            var context = PointAuthenticationManager.Instance.CreateAuthenticationContextWithCustomAccessTokenRetriever(tenantGuid, tokenRetriever);
            var organizationLoader = GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(context);
            var organizationInfo = organizationLoader.GetOrganizationInfoAsync().GetAwaiter().GetResult();

            // AdminAccountIsGuestOnTenant is always false on this path.
            return new ConnectedTenantInfo
            {
                TenantGuid = tenantGuid,
                DisplayName = organizationInfo.DisplayName,
                ScanOneDrive = scanOneDrive,
                StoreAuditLogs = storeAuditLogs,
                AdminAccount = adminUserName,
                AdminAccountIsGuestOnTenant = false,
                InitialDomain = organizationInfo.InitialDomain,
                DefaultDomain = organizationInfo.DefaultDomain,
                ProtectOneDrivePrivacy = protectOneDrivePrivacy,
                ProtectUserPrivacy = protectUserPrivacy
            };
        }
    }

}
