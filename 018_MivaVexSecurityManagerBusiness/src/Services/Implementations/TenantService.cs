/*
 * Provides tenant-level operations: reading tenant records, caching per-tenant identity data,
 * filling in total storage on demand, reading sharing capabilities, connecting and disconnecting
 * tenants, and issuing re-consent data. Connecting requires an authentication code once any tenant
 * exists. It then hands setup to PaaSTenantConnectionManager and finally makes the connecting
 * admin the Graph email sender. Several paths block on async calls with GetAwaiter().GetResult().
 * Storage fetching and email-sender setup log their exceptions and carry on rather than failing
 * the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.DTO.Tenant;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Installation;
using MivaVex.SecurityManager.Business.Security;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.TenantConnection;
using MivaVex.SecurityManager.SPO.AutoDiscovery;
using MivaVex.SecurityManager.SPO.AzureApplication;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Tenants;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class TenantService : ITenantService
    {
        private readonly IAzureKeyVaultManager _azureKeyVaultManager;
        private readonly IPersistedSystemJobRepository _persistedSystemJobRepository;
        private readonly IFileStorageRepository _fileStorageRepository;
        private readonly ITenantOptionsService _tenantOptionsService;
        private readonly IValidAudiencesService _validAudiencesService;
        private readonly ITenantPropertiesCache _tenantPropertiesCache;
        private readonly IConnectTenantProgressNotifier _connectTenantProgressNotifier;
        /// <summary>
        /// Keyed by SharePoint tenant guid and filled only by GetTenantCachedInfo. Nothing in this
        /// class removes or refreshes an entry, so later changes to a tenant's title or domain are
        /// not seen through it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, TenantCachedInfo> _tenantIdMapCache = new();
        private readonly ITenantRepository _tenantRepository;

        public TenantService(ITenantRepository tenantRepository, IAzureKeyVaultManager azureKeyVaultManager, IPersistedSystemJobRepository persistedSystemJobRepository,
                             ITenantOptionsService tenantOptionsService, IFileStorageRepository fileStorageRepository,
                             IValidAudiencesService validAudiencesService, ITenantPropertiesCache tenantPropertiesCache, IConnectTenantProgressNotifier connectTenantProgressNotifier)
        {
            _tenantRepository = tenantRepository;
            _azureKeyVaultManager = azureKeyVaultManager;
            _persistedSystemJobRepository = persistedSystemJobRepository;
            _fileStorageRepository = fileStorageRepository;
            _tenantOptionsService = tenantOptionsService;
            _validAudiencesService = validAudiencesService;
            _tenantPropertiesCache = tenantPropertiesCache;
            _connectTenantProgressNotifier = connectTenantProgressNotifier;
        }

        public Task<List<TenantInfo>> GetAllBaseInfo()
        {
            return _tenantRepository.GetAll();
        }

        public Task<TenantInfo> GetTenantByDatabaseId(int tenantId)
        {
            return _tenantRepository.GetTenantByDatabaseId(tenantId);
        }

        public TenantCachedInfo GetTenantCachedInfo(Guid tenantSpId)
        {
            // The factory runs only on a cache miss and blocks on the repository lookup. If two
            // threads miss on the same guid at once, the factory may run twice, but
            // ConcurrentDictionary keeps a single stored value.
            return _tenantIdMapCache.GetOrAdd(tenantSpId, (Guid tenantId) =>
            {
                TenantInfo tenantInfo = getTenantBySpId(tenantId).GetAwaiter().GetResult();

                // Only these six fields are copied into the cached entry.
                return new TenantCachedInfo
                {
                    DatabaseId = tenantInfo.DatabaseId,
                    DomainName = tenantInfo.DomainName,
                    InitialDomain = tenantInfo.InitialDomain,
                    Title = tenantInfo.Title,
                    FirstInstallationDate = tenantInfo.FirstInstallationDate,
                    TenantId = tenantInfo.TenantId
                };
            });
        }

        public int CountLicensedUsers()
        {
            return _tenantRepository.CountLicensedUsers();
        }

        public async Task<long> EnsureTotalTenantStorageMB(int tenantId)
        {
            // Any stored value, including 0, is returned without contacting the tenant; only a
            // null triggers a fetch.
            long? totalTenantStorageMB = await _tenantRepository.GetTotalTenantStorageMB(tenantId);

            if (totalTenantStorageMB != null)
            {
                return (long)totalTenantStorageMB;
            }

            Guid tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);

            // The guid lookup and loader construction sit outside the try, so exceptions from them
            // reach the caller instead of being logged.
            TenantPropertiesLoader tenantPropertiesLoader = new(PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenantGuid));

            try
            {
                long tenantStorageQuota = await tenantPropertiesLoader.GetTotalTenantStorageMB();

                await _tenantRepository.UpdateTotalTenantStorage(tenantId, tenantStorageQuota);
                return tenantStorageQuota;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error while fetching total tenant storage!");
            }

            // On a failed fetch, 0 is returned and nothing is stored, so the next call tries the
            // fetch again. Callers cannot tell a failure apart from a real zero quota.
            return 0;
        }

        public async Task<TenantSharingSettingsDTO> GetTenantSharingSettings(int tenantId, IPointAuthenticationContext pointAuthenticationContext)
        {
            // The cached SharePoint root URL is the endpoint that auto-discovery queries for
            // sharing capabilities.
            string sharePointUrl = await _tenantPropertiesCache.GetSharePointRootUrl(pointAuthenticationContext);

            (Microsoft.Online.SharePoint.TenantManagement.SharingCapabilities siteSharingCapability, Microsoft.Online.SharePoint.TenantManagement.SharingCapabilities oneDriveSharingCapability)
                = await new OnlineAutoDiscovery(pointAuthenticationContext, sharePointUrl).GetTenantSharingCapabilities();

            return new TenantSharingSettingsDTO
            {
                SiteSharingCapability = (Base.Enums.SPO.ExternalSharingCapabilityEnum)siteSharingCapability,
                OneDriveSharingCapability = (Base.Enums.SPO.ExternalSharingCapabilityEnum)oneDriveSharingCapability
            };
        }

        public async Task<Tuple<ConnectedTenantInfo, bool>> ConnectTenant(ConnectTenantDTO connectTenantData)
        {
            await new SynchronizationContextRemover();

            // The very first tenant connects without a code. Once any tenant exists, a valid code
            // for this tenant guid is required. So no tenants means allowed, and existing tenants
            // plus an invalid code means forbidden.
            bool isExistingTenants = (await _tenantRepository.GetAll()).Any();
            bool isValidCode = ConnectTenantAuthenticationCodeManager.IsAuthenticationCodeValid(connectTenantData.TenantGuid, connectTenantData.PointAuthenticationCode);
            bool isForbidden = isExistingTenants && !isValidCode;

            if (isForbidden)
            {
                // A forbidden request returns null info with the flag set to true, and nothing is
                // installed.
                return new Tuple<ConnectedTenantInfo, bool>(null, isForbidden);
            }

            PaaSTenantConnectionManager tenantConnectionManager =
                new(connectTenantData.AccessToken, connectTenantData.RedirectUrl, connectTenantData.BootstrapAppId, _azureKeyVaultManager, _persistedSystemJobRepository, _fileStorageRepository, _validAudiencesService, _connectTenantProgressNotifier);

            // The order matters: tenant info must be obtained first, because InstallApp takes it
            // and the email step reads its AdminAccount.
            ConnectedTenantInfo tenantInfo = tenantConnectionManager.GetTenantInfo(connectTenantData.TenantGuid, connectTenantData.UserName,
                                                                                   connectTenantData.ScanOneDrive, connectTenantData.ProtectOneDrivePrivacy,
                                                                                   connectTenantData.StoreAuditLogs, connectTenantData.ProtectUserPrivacy);

            tenantConnectionManager.InstallApp(tenantInfo);

            // Failures inside this call are logged and swallowed, so they never fail the
            // connection.
            await setConnectionAdminAsDefaultEmailSender(connectTenantData.TenantGuid, tenantInfo.AdminAccount);

            // The flag is always false on this path, since the forbidden case returned earlier.
            return new Tuple<ConnectedTenantInfo, bool>(tenantInfo, isForbidden);
        }

        public ReConsentDataDTO GetTenantReConsentData(Guid tenantGuid)
        {
            string bootstrapId = AzureApplicationCertificateCache.Instance.GetAppBootstrapId(tenantGuid);
            // This is the code that ConnectTenant later checks with IsAuthenticationCodeValid for
            // the same guid. It is what lets a tenant reconnect once other tenants exist.
            string authenticationCode = ConnectTenantAuthenticationCodeManager.GenerateAuthenticationCode(tenantGuid);

            return new ReConsentDataDTO
            {
                BootstrapAppId = bootstrapId,
                PointAuthenticationCode = authenticationCode
            };
        }

        public Task UpdateTeamsAppDeployed(Guid tenantGuid, bool isDeployed)
        {
            return _tenantRepository.UpdateTeamsAppDeployed(tenantGuid, isDeployed);
        }

        public Task<bool> GetIsTeamsAppDeployed(Guid tenantGuid)
        {
            return _tenantRepository.GetIsTeamsAppDeployed(tenantGuid);
        }

        public async Task<TenantDisconnectDTO> DisconnectTenant(Guid tenantGuid)
        {
            TenantInfo tenantInfo = await _tenantRepository.DisconectTenant(tenantGuid);
            // Success is read solely from the MarkedForDeletion flag on the returned record, and
            // the message is chosen from it.
            bool isSuccess = tenantInfo.MarkedForDeletion;
            string message = isSuccess ? "Tenant has been successfully disconnected." : "Error occurred while trying to disconnect tenant.";

            return new TenantDisconnectDTO
            {
                IsSuccessfullyDisconnected = isSuccess,
                Message = message
            };
        }

        private Task<TenantInfo> getTenantBySpId(Guid tenantSpId)
        {
            return _tenantRepository.GetTenantBySpId(tenantSpId);
        }

        private async Task setConnectionAdminAsDefaultEmailSender(Guid tenantGuid, string adminAccount)
        {
            try
            {
                // Blocks on the lookup. The tenant's DatabaseId keys the option read and write
                // below.
                TenantInfo tenantInfo = getTenantBySpId(tenantGuid).GetAwaiter().GetResult();

                string connectionAdminEmailAddress = string.Empty;

                ITenantGraphLoader tenantGraphLoader = GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenantGuid));

                // Existing settings decide the path. SMTP mode is left untouched. Any other
                // existing mode is switched to Graph with the admin as sender. If no settings
                // exist, new Graph settings are created with SaveToSentItems set to true.
                EmailSettingsDto existingEmailSettings = await _tenantOptionsService.GetOption<EmailSettingsDto>(TenantOptionIDEnum.EmailSettings, tenantInfo.DatabaseId);

                if (existingEmailSettings is not null)
                {
                    if (existingEmailSettings.SelectedEmailMode == EmailModeEnum.SMTP)
                    {
                        return;
                    }

                    // The admin account is a UPN resolved to an email address through Graph. The
                    // lookup happens only when settings will actually be written.
                    connectionAdminEmailAddress = await tenantGraphLoader.GetUserEmailAddressByUPN(adminAccount);

                    existingEmailSettings.SelectedEmailMode = EmailModeEnum.Graph;
                    // Only SentFrom changes; the other values in the existing ExchangeSettings are
                    // kept.
                    existingEmailSettings.ExchangeSettings.SentFrom = connectionAdminEmailAddress;
                    await _tenantOptionsService.UpdateOption(TenantOptionIDEnum.EmailSettings, tenantInfo.DatabaseId, existingEmailSettings);

                    return;
                }

                connectionAdminEmailAddress = await tenantGraphLoader.GetUserEmailAddressByUPN(adminAccount);

                EmailSettingsDto newEmailSettings = new()
                {
                    SelectedEmailMode = EmailModeEnum.Graph,
                    ExchangeSettings = new ExchangeSettings
                    {
                        SentFrom = connectionAdminEmailAddress,
                        SaveToSentItems = true
                    }
                };

                await _tenantOptionsService.UpdateOption(TenantOptionIDEnum.EmailSettings, tenantInfo.DatabaseId, newEmailSettings);
            }
            catch (Exception ex)
            {
                // Any failure in the lookup, the Graph call or the option update is logged and not
                // rethrown, so ConnectTenant still returns the connected tenant.
                LogManager.WriteException(ex, "Error while setting default sentFrom email address!");
            }
        }
    }
}
