/*
 * Loads, caches and saves the settings shown for each tenant: general, email, audit, throttling,
 * license, access, inactive-content and permissions-review settings. Read methods look up a
 * TenantInfo by SharePoint id or database id and pass it to private builders, which mostly
 * assemble DTOs from global options, tenant options and repositories. A per-tenant cache of lazily
 * built SettingsDto values sits in front of those builders; a daily timer empties it, and
 * UpdateSettings rebuilds one tenant's entry after writing. UpdateSettings writes each section in
 * a fixed order and then returns freshly read settings, plus a warning when some role members
 * could not be added.
 */
using AutoMapper;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.DataRetention;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Filters;
using MivaVex.SecurityManager.Base.DTO.Licenses;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.Audit;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.DTO.Settings.PermissionsReview;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tenant;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Extensions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Model.PointPermissibles;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks.TaskTargets;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.Security;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.Business.Settings;
using MivaVex.SecurityManager.Business.Tasks.Targeting;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.SecurityManager.DataLayer.Dapper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using PointRoleEnum = MivaVex.SecurityManager.Base.Enums.PointRBSDefaultRolesEnum;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    /// <summary>
    /// Many private builders block on async calls with GetAwaiter().GetResult(), so the public
    /// async methods still hold their thread while a settings object is being built.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        private readonly ITenantRepository _tenantRepository;
        private readonly IPointRolesService _pointRolesService;
        private readonly IPrincipalService _principalService;
        private readonly ITaskRepository _taskRepository;
        private readonly IMapper _mapper;
        private readonly ITaskManagerFactory _taskManagerFactory;
        private readonly ITaskSiteTargetService _taskSiteTargetService;
        private readonly IIndexStatsRepository _indexStatsRepository;
        private readonly IPermissionsReviewPolicyService _permissionsReviewPolicyService;
        private readonly ILicensesRepository _licensesRepository;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly ITenantOptionsService _tenantOptionsService;
        private readonly IEncryptionService _encryptionService;
        private readonly IValidAudiencesService _validAudiencesService;
        private readonly InactiveContentSettingsManager _inactiveContentSettingsManager;

        /// <summary>
        /// Timer that empties the whole settings cache once a day, so values changed outside
        /// UpdateSettings show up within a day at most.
        /// </summary>
        private readonly Timer _cacheReset;
        /// <summary>
        /// Returned as a non-error OnSaveInfo message when a principal could not be ensured, or
        /// when a role assignment returned fewer ids than were requested.
        /// </summary>
        private readonly string _failedToInsertWarning = "Failed to add some users to desired roles, please wait for initial user sync to finish or manually sync users.";

        /// <summary>
        /// Cache keyed by tenant DatabaseId. Wrapping values in Lazy means only one loadSettings
        /// run happens per stored entry, even when several threads ask for the same tenant at once.
        /// </summary>
        private readonly ConcurrentDictionary<int, Lazy<SettingsDto>> _settingsCache =
            new ConcurrentDictionary<int, Lazy<SettingsDto>>();

        public SettingsService(
            ITenantRepository tenantRepository,
            IMapper mapper,
            IPointRolesService pointRolesService,
            IPrincipalService principalService,
            ITaskRepository taskRepository,
            ITaskManagerFactory taskManagerFactory,
            ITaskSiteTargetService taskSiteTargetService,
            IIndexStatsRepository indexStatsRepository,
            IPermissionsReviewPolicyService permissionsReviewPolicyService,
            ILicensesRepository licensesRepository,
            IGlobalOptionsService globalOptionsService,
            ITenantOptionsService tenantOptionsService,
            IEncryptionService encryptionService,
            IValidAudiencesService validAudiencesService)
        {
            _tenantRepository = tenantRepository;
            _mapper = mapper;
            _pointRolesService = pointRolesService;
            _principalService = principalService;
            _taskRepository = taskRepository;
            _taskManagerFactory = taskManagerFactory;
            _taskSiteTargetService = taskSiteTargetService;
            _indexStatsRepository = indexStatsRepository;
            _permissionsReviewPolicyService = permissionsReviewPolicyService;
            _licensesRepository = licensesRepository;
            _globalOptionsService = globalOptionsService;
            _tenantOptionsService = tenantOptionsService;
            _encryptionService = encryptionService;
            _validAudiencesService = validAudiencesService;
            // The timer starts from the constructor, so every instance runs its own daily reset
            // for as long as it lives. Elapsed fires on a thread-pool thread, which
            // ConcurrentDictionary.Clear tolerates.
            _cacheReset = new Timer();
            // One day expressed in milliseconds (86,400,000), since System.Timers.Timer takes its
            // interval in milliseconds.
            _cacheReset.Interval = TimeSpan.FromDays(1).TotalMilliseconds;
            _cacheReset.AutoReset = true;
            _cacheReset.Elapsed += (_, __) =>
            {
                ClearCache();
            };
            _cacheReset.Start();
            // Built here rather than injected, and shares the same task repository, site-target
            // service and global options with this service.
            _inactiveContentSettingsManager = new InactiveContentSettingsManager(taskRepository, taskSiteTargetService, globalOptionsService);
        }

        /// <summary>
        /// Builds full settings, including freshly computed access settings, for every tenant.
        /// Results are keyed by DatabaseId, and the indexer means a repeated id keeps the last
        /// tenant's settings.
        /// </summary>
        public async Task<Dictionary<int, SettingsDto>> GetSettingsForAllTenants()
        {
            var tenants = await _tenantRepository.GetAll();
            var tenantSettings = new Dictionary<int, SettingsDto>();

            foreach (var tenant in tenants)
            {
                // getSettings runs synchronously, so tenants are handled one after another, and
                // any tenant not yet cached triggers a full load.
                tenantSettings[tenant.DatabaseId] = getSettings(tenant);
            }

            return tenantSettings;
        }

        /// <summary>
        /// GetSettings overloads differ only in how the tenant is found. Both return the cached
        /// object with AccessSettings filled in again on each call.
        /// </summary>
        public async Task<SettingsDto> GetSettings(Guid tenantSpId)
        {
            var tenantInfo = await _tenantRepository.GetTenantBySpId(tenantSpId);
            return getSettings(tenantInfo);
        }

        public async Task<SettingsDto> GetSettings(int tenantId)
        {
            var tenantInfo = await _tenantRepository.GetTenantByDatabaseId(tenantId);
            return getSettings(tenantInfo);
        }

        /// <summary>
        /// Email settings come from the cached tenant settings, so the SMTP password has already
        /// been decrypted by ensureEmailSettingsData.
        /// </summary>
        public async Task<EmailSettingsDto> GetEmailSettings(Guid tenantSpId)
        {
            var tenantInfo = await _tenantRepository.GetTenantBySpId(tenantSpId);
            return getEmailSettingsDto(tenantInfo);
        }

        public async Task<EmailSettingsDto> GetEmailSettings(int tenantId)
        {
            var tenantInfo = await _tenantRepository.GetTenantByDatabaseId(tenantId);
            return getEmailSettingsDto(tenantInfo);
        }

        public async Task<LicensesReportsSettingsDTO> GetLicensesReportsSettings(int tenantId)
        {
            var tenantInfo = await _tenantRepository.GetTenantByDatabaseId(tenantId);
            return getLicensesReportsSettingsDTO(tenantInfo);
        }

        /// <summary>
        /// Returns the cached SettingsDto as ICachedSettings without computing access settings,
        /// which makes it cheaper than GetSettings.
        /// </summary>
        public async Task<ICachedSettings> GetCachedSettings(Guid tenantSpId)
        {
            var tenantInfo = await _tenantRepository.GetTenantBySpId(tenantSpId);
            return getCachedSettings(tenantInfo);
        }

        public async Task<ICachedSettings> GetCachedSettings(int tenantId)
        {
            var tenantInfo = await _tenantRepository.GetTenantByDatabaseId(tenantId);
            return getCachedSettings(tenantInfo);
        }

        public async Task<PermissionsReviewSettingsDTO> GetPermissionsReviewSettings(int tenantId)
        {
            var tenantInfo = await _tenantRepository.GetTenantByDatabaseId(tenantId);
            return await getPermissionsReviewSettings(tenantInfo);
        }

        public async Task<PermissionsReviewSettingsDTO> GetPermissionsReviewSettings(Guid tenantSpId)
        {
            var tenantInfo = await _tenantRepository.GetTenantBySpId(tenantSpId);
            return await getPermissionsReviewSettings(tenantInfo);
        }

        /// <summary>
        /// Permissions-review settings are awaited one tenant at a time. Each call starts several
        /// repository lookups and builds or reuses that tenant's cached settings for the email
        /// part.
        /// </summary>
        public async Task<Dictionary<int, PermissionsReviewSettingsDTO>> GetPermissionsReviewSettingsForAllTenants()
        {
            var tenants = await _tenantRepository.GetAll();
            var tenantSettings = new Dictionary<int, PermissionsReviewSettingsDTO>();

            foreach (var tenant in tenants)
            {
                tenantSettings[tenant.DatabaseId] = await getPermissionsReviewSettings(tenant);
            }

            return tenantSettings;
        }

        public async Task UpdatePermissionsReviewSettings(int tenantId, PermissionsReviewSettingsDTO settings)
        {
            var tenantInfo = await _tenantRepository.GetTenantByDatabaseId(tenantId);
            await updatePermissionsReviewSettings(tenantInfo, settings);
        }

        public async Task UpdatePermissionsReviewSettings(Guid tenantSpId, PermissionsReviewSettingsDTO settings)
        {
            var tenantInfo = await _tenantRepository.GetTenantBySpId(tenantSpId);
            await updatePermissionsReviewSettings(tenantInfo, settings);
        }

        /// <summary>
        /// AccessSettings are computed on every call and written onto the cached instance itself,
        /// while the rest of the object comes from the cache.
        /// </summary>
        private SettingsDto getSettings(TenantInfo tenantInfo)
        {
            var settingsDtoFromCache = getCachedSettings(tenantInfo);

            settingsDtoFromCache.AccessSettings = getAccessSettings(tenantInfo.DatabaseId);

            return settingsDtoFromCache;
        }

        private EmailSettingsDto getEmailSettingsDto(TenantInfo tenantInfo)
        {
            return getCachedSettings(tenantInfo).EmailSettings;
        }

        private LicensesReportsSettingsDTO getLicensesReportsSettingsDTO(TenantInfo tenantInfo)
        {
            return getCachedSettings(tenantInfo).LicensesReportsSettings;
        }

        /// <summary>
        /// GetOrAdd may call its value factory more than once when threads race, but it stores only
        /// one Lazy, and ExecutionAndPublication lets only one thread run loadSettings for it. With
        /// that mode, a failing loadSettings leaves the exception cached in the Lazy, so later
        /// reads rethrow it until the entry is replaced or the cache is cleared.
        /// </summary>
        private SettingsDto getCachedSettings(TenantInfo tenantInfo)
        {
            return _settingsCache.GetOrAdd(tenantInfo.DatabaseId, _ =>
            {
                var lazyTenantSettings = new Lazy<SettingsDto>(
                    () => loadSettings(tenantInfo),
                    LazyThreadSafetyMode.ExecutionAndPublication
                );

                return lazyTenantSettings;
            }).Value;
        }

        /// <summary>
        /// Builds everything except access settings. The mapper call comes last so that tenant
        /// fields from TenantInfo are written over the assembled DTO and are not overwritten by the
        /// earlier steps.
        /// </summary>
        private SettingsDto loadSettings(TenantInfo tenantInfo)
        {
            var settingsDto = getGeneralSettingsAndEmailSettings(tenantInfo.DatabaseId);
            settingsDto.AuditSettings = getAuditLogSettings();
            settingsDto.PointLicenseSettings = getPointLicenseSettings();
            settingsDto.ThrottlingSettings = getThrottlingSettings();
            settingsDto.AppInfo = GetAppInfo();

            // Inactive-content settings are produced by the manager created in the constructor,
            // and the call blocks until that async work finishes.
            settingsDto.InactiveContentSettings = _inactiveContentSettingsManager.GetSettings(tenantInfo).GetAwaiter().GetResult();

            settingsDto.LicensesReportsSettings = getLicensesReportsSettings(tenantInfo.DatabaseId);

            _mapper.Map(tenantInfo, settingsDto);

            return settingsDto;
        }

        /// <summary>
        /// A tenant marked for deletion gets an empty ConnectedTenantSettingsDTO with default
        /// values instead of its stored settings.
        /// </summary>
        public async Task<ConnectedTenantSettingsDTO> GetConnectedTenantSettings(Guid tenantGuid)
        {
            var m365TenantSettings = new ConnectedTenantSettingsDTO();

            var tenantInfo = await _tenantRepository.GetTenantBySpId(tenantGuid);
            if (!tenantInfo.MarkedForDeletion)
            {
                m365TenantSettings = new ConnectedTenantSettingsDTO
                {
                    TenantGuid = tenantInfo.TenantId,
                    TenantId = tenantInfo.DatabaseId,
                    TenantName = tenantInfo.DomainName,
                    ProtectOneDrivePrivacy = tenantInfo.ProtectOneDrivePrivacy,
                    ProtectUserPrivacy = tenantInfo.ProtectUserPrivacy,
                    ScanOneDrive = tenantInfo.ScanOneDrive,
                    StoreAuditLogs = tenantInfo.StoreAuditLogs,
                };
            }

            return m365TenantSettings;
        }

        /// <summary>
        /// Verbose logging and SQL timeout are global options shared by all tenants. Email settings
        /// are stored per tenant under TenantOptionIDEnum.EmailSettings.
        /// </summary>
        private SettingsDto getGeneralSettingsAndEmailSettings(int tenantId)
        {
            var settingsDto = new SettingsDto();

            var verboseLoggingEnabled = _globalOptionsService.GetOption_Bool(OptionIDEnum.VerboseLoggingEnabled).GetAwaiter().GetResult();
            var sqlCommandTimeout = _globalOptionsService.GetOption_Integer(OptionIDEnum.SqlCommandTimeout).GetAwaiter().GetResult();
            settingsDto.GeneralSettings = new GeneralSettingsDto { EnableVerboseLogging = verboseLoggingEnabled, SqlCommandTimeout = sqlCommandTimeout };

            var emailSettings = _tenantOptionsService.GetOption<EmailSettingsDto>(TenantOptionIDEnum.EmailSettings, tenantId).GetAwaiter().GetResult();
            settingsDto.EmailSettings = ensureEmailSettingsData(emailSettings);

            return settingsDto;
        }

        /// <summary>
        /// Fills in missing email settings and returns them with a plain-text SMTP password. A null
        /// input becomes the defaults from EmailSettingsDto.GetDefaultSettings.
        /// </summary>
        private EmailSettingsDto ensureEmailSettingsData(EmailSettingsDto emailSettings)
        {
            // Evaluated before any defaults are substituted, so only a password that was actually
            // stored gets decrypted; a password coming from the defaults is left as it is.
            var shouldDecryptPassword = !string.IsNullOrEmpty(emailSettings?.SmtpSettings?.Password);

            if (emailSettings == null)
            {
                emailSettings = EmailSettingsDto.GetDefaultSettings();
            }

            // SqlDateTime.MinValue is 1753-01-01. Any job time at or before it, including
            // DateTime.MinValue from an unset field, is replaced with the default job time.
            if (emailSettings.ScheduledReportsJobTime <= (DateTime)SqlDateTime.MinValue)
            {
                emailSettings.ScheduledReportsJobTime = EmailSettingsDto.GetDefaultSettings().ScheduledReportsJobTime;
            }

            if (shouldDecryptPassword)
            {
                // Stored passwords are encrypted by updateEmailSettings. The decrypted value
                // replaces the field on the returned object, and that object is what gets cached.
                emailSettings.SmtpSettings.Password = _encryptionService.DecryptStringAsync(emailSettings.SmtpSettings.Password).GetAwaiter().GetResult();
            }

            return emailSettings;
        }

        /// <summary>
        /// Audit settings are global: the latest index statistics, chart points from the last 30
        /// days, the retention policy, and a map of which operations are collected.
        /// </summary>
        private AuditSettingsDto getAuditLogSettings()
        {
            var indexStats = _indexStatsRepository.GetLastItem();
            // DateTime.Today is local midnight, so the chart window starts exactly 30 calendar
            // days before today.
            var indexChartPoints = _indexStatsRepository.GetAllStatsFrom(DateTime.Today.AddDays(-30));
            var dataRetentionPolicy = _globalOptionsService.GetOption<AlertableDataRetentionPolicy>(OptionIDEnum.AuditLogDataRetentionConfiguration).GetAwaiter().GetResult();

            // Keys are lower-cased operation names mapped to their Collect flag. ToDictionary
            // throws if two operation names differ only in case. updateAuditLogsSettings looks
            // incoming values up by these lower-case keys.
            var currentOperationScheme = ManagementConfigurationCache.Instance.OperationConfigurationDictionary.Values
                                                         .ToDictionary(
                                                             x => x.Name.ToLowerInvariant(),
                                                             x => x.Collect);

            var settingsDto = new AuditSettingsDto
            {
                DataRetentionPolicy = dataRetentionPolicy,
                IndexStats = indexStats,
                CurrentConfiguration = currentOperationScheme,
                IndexChartPoints = indexChartPoints
            };

            return settingsDto;
        }

        /// <summary>
        /// Computes the access section on every GetSettings call, so role membership and role
        /// status are never served from the cache.
        /// </summary>
        private AccessSettingsDto getAccessSettings(int tenantId)
        {
            var license = LicenseManager.GetLicenseData();
            EnterpriseAccessSettingsDto enterpriseAccessSettings = null;
            var reviewSettings = _permissionsReviewPolicyService.GetPermissionsReviewOptions(tenantId).GetAwaiter().GetResult();
            var inactiveContentSettings = _taskRepository.GetInactiveContentAutomationOptions(tenantId).GetAwaiter().GetResult();

            // Community edition gets no enterprise section, so EnterpriseAccessSettings stays null
            // in the returned DTO.
            if (license.EditionEnum != LEE.Community)
            {
                enterpriseAccessSettings = getEnterpriseAccessSettings(tenantId).GetAwaiter().GetResult();
            }


            var settings = new AccessSettingsDto
            {
                AppEdition = license.EditionEnum,
                EnterpriseAccessSettings = enterpriseAccessSettings,
                IsPermissionsReviewEnabled = reviewSettings?.IsEnabled,
                IsLifecycleManagementEnabled = inactiveContentSettings?.IsEnabled,
            };

            return settings;
        }

        /// <summary>
        /// Collects role member counts, collaborator permissions, role enabled states and directly
        /// added principals, then folds them into one DTO. Each role is read by id from the
        /// returned collections.
        /// </summary>
        private async Task<EnterpriseAccessSettingsDto> getEnterpriseAccessSettings(int tenantId)
        {
            var usersWithAccess = await _pointRolesService.GetRoleMembersCount(
                new List<int> { (int)PointRoleEnum.PointAdministrators, (int)PointRoleEnum.PointReader, (int)PointRoleEnum.PointUser, (int)PointRoleEnum.PointExchangeAdmin },
                tenantId);

            var collaboratorsRights = await _pointRolesService.GetBasePermissionsForPointRole((int)PointRoleEnum.PointUser);

            var roles = await _pointRolesService.GetPointRoles(new HashSet<int> { (int)PointRoleEnum.PointUser, (int)PointRoleEnum.PointReader, (int)PointRoleEnum.PointExchangeAdmin });

            var directlyAddedPrincipals = await _pointRolesService.GetRootPointRoleMembers(
                           new List<int> { (int)PointRoleEnum.PointAdministrators, (int)PointRoleEnum.PointReader, (int)PointRoleEnum.PointExchangeAdmin }, tenantId);

            var allowFullControl = await _globalOptionsService.GetOption_Bool(OptionIDEnum.AllowFullControl);

            // TryGetValue leaves the count at 0 when a role has no entry, so a role with no
            // members reads as zero rather than failing.
            usersWithAccess.TryGetValue((int)PointRoleEnum.PointAdministrators, out int usersWithAccessAdministratorsPointAdmins);
            usersWithAccess.TryGetValue((int)PointRoleEnum.PointReader, out int usersWithAccessAdministratorsGlobalViewer);
            usersWithAccess.TryGetValue((int)PointRoleEnum.PointUser, out int usersWithAccessAdministratorsCollaborators);
            usersWithAccess.TryGetValue((int)PointRoleEnum.PointExchangeAdmin, out int usersWithAccessAdministratorsExchangeAdmins);


            // Missing entries leave these lists null. They are replaced with empty lists before
            // mapping below, so the DTO always carries lists.
            directlyAddedPrincipals.TryGetValue((int)PointRoleEnum.PointAdministrators, out var pointAdminsDirectlyAdded);
            directlyAddedPrincipals.TryGetValue((int)PointRoleEnum.PointReader, out var globalViewersDirectlyAdded);
            directlyAddedPrincipals.TryGetValue((int)PointRoleEnum.PointExchangeAdmin, out var exchangeAdminsDirectlyAdded);

            // A role missing from the result gives null, and null == false is false, so a missing
            // role reads as disabled.
            var isPointCollaboratorEnabled = roles.FirstOrDefault(r => r.Id == (int)PointRoleEnum.PointUser)?.IsDisabled == false;
            var isPointGlobalReaderEnabled = roles.FirstOrDefault(r => r.Id == (int)PointRoleEnum.PointReader)?.IsDisabled == false;
            // Collaborators count as read-only only when they have Read without Manage. For
            // example, Read|Licenses_Read is read-only, while Read|Manage is not.
            var readOnlyForCollaborators = collaboratorsRights.HasFlag(PointRBSBasePermissionsEnum.Read)
                                && !collaboratorsRights.HasFlag(PointRBSBasePermissionsEnum.Manage);
            var allowLicenseReports = collaboratorsRights.HasFlag(PointRBSBasePermissionsEnum.Licenses_Read);
            var isPointExchangeAdminEnabled = roles.FirstOrDefault(r => r.Id == (int)PointRoleEnum.PointExchangeAdmin)?.IsDisabled == false;

            var enterpriseAccessSettings = new EnterpriseAccessSettingsDto
            {
                DirectPointAdmins = _mapper
                                    .Map<IEnumerable<PrincipalInfo>, List<PeoplePickerPrincipalDTO>>(pointAdminsDirectlyAdded
                                    ?? new List<PrincipalInfo>()),
                DirectPointGlobalViewers = _mapper
                                           .Map<IEnumerable<PrincipalInfo>, List<PeoplePickerPrincipalDTO>>(globalViewersDirectlyAdded
                                           ?? new List<PrincipalInfo>()),
                DirectPointExchangeAdmins = _mapper
                                           .Map<IEnumerable<PrincipalInfo>, List<PeoplePickerPrincipalDTO>>(exchangeAdminsDirectlyAdded
                                           ?? new List<PrincipalInfo>()),
                FlatPointAdminsCount = usersWithAccessAdministratorsPointAdmins,
                FlatPointGlobalViewersCount = usersWithAccessAdministratorsGlobalViewer,
                PointCollaboratorsCount = usersWithAccessAdministratorsCollaborators,
                FlatPointExchangeAdminsCount = usersWithAccessAdministratorsExchangeAdmins,
                IsPointCollaboratorsEnabled = isPointCollaboratorEnabled,
                IsPointGlobalReaderEnabled = isPointGlobalReaderEnabled,
                IsPointExchangeAdminEnabled = isPointExchangeAdminEnabled,
                IsPointCollaboratorsReadOnly = readOnlyForCollaborators,
                IsPointCollaboratorsAllowFullControl = allowFullControl,
                IsPointCollaboratorsAllowLicenseReports = allowLicenseReports
            };

            return enterpriseAccessSettings;
        }

        /// <summary>
        /// The license data is mapped to the extended DTO. AfterMap then adds the licensed-user
        /// count from the tenant repository, a call that takes no tenant id.
        /// </summary>
        private ExtendedLicenseDataDTO getPointLicenseSettings()
        {
            var licenseDto = LicenseManager.GetLicenseData();

            var mappedLicense = _mapper.Map<LicenseDataDTO, ExtendedLicenseDataDTO>(licenseDto, opt =>
               opt.AfterMap((src, dest) => { dest.NumberOfLicensedTenantUsers = _tenantRepository.CountLicensedUsers(); })
            );

            return mappedLicense;
        }

        /// <summary>
        /// The five lookups started here run at the same time, and Task.WaitAll blocks until all of
        /// them finish. Only after that are policy assignments, reviewers and principals awaited
        /// one by one.
        /// </summary>
        private async Task<PermissionsReviewSettingsDTO> getPermissionsReviewSettings(TenantInfo tenantInfo)
        {
            var tenantId = tenantInfo.DatabaseId;

            // Reuses the cached tenant email settings to decide whether email is configured and to
            // supply the logo URL.
            var globalEmailSettings = getEmailSettingsDto(tenantInfo);

            var emailSettings = _taskRepository.GetPermissionsReviewEmailSettings(tenantId);
            var policies = _permissionsReviewPolicyService.GetPermissionsReviewPolicies(tenantId);
            var defaultPolicyId = _permissionsReviewPolicyService.GetDefaultPolicyId(tenantId);
            var options = _permissionsReviewPolicyService.GetPermissionsReviewOptions(tenantId);
            var roles = _pointRolesService.GetPointRoles(new HashSet<int>() { (int)PointRoleEnum.PointUser });

            // Task.WaitAll throws an AggregateException if any of the five tasks fails, so none of
            // the .Result reads below are reached in that case.
            Task.WaitAll(emailSettings, policies, defaultPolicyId, options, roles);

            var policiesWithAssignments = await _permissionsReviewPolicyService.GetSitesWithAssignedPolicies(tenantId, policies.Result.Select(x => x.Id));
            var areCollaboratorsEnabled = roles.Result.FirstOrDefault()?.IsDisabled == false;
            // The tenant counts as having assigned policies when at least one site has a policy
            // assigned, or when any policy is enabled, even if it is assigned nowhere.
            var hasAssignedPolicies = policiesWithAssignments.Count() > 0 || (policies.Result.Any(x => x.IsEnabled));
            // Configuration is judged by the selected mode: Exchange needs a sender address, and
            // any other mode needs an SMTP outgoing server name.
            var isEmailConfigured = globalEmailSettings.SelectedEmailMode == EmailModeEnum.Exchange ?
                !globalEmailSettings.ExchangeSettings.SentFrom.IsNullOrEmpty() :
                !globalEmailSettings.SmtpSettings.OutgoingServerName.IsNullOrEmpty();

            var reviewers = (await _permissionsReviewPolicyService.GetPermissionsReviewReviewersFlattened(tenantId)).ToList();
            var principals = await _principalService.GetAllPrincipals(tenantId, reviewers.Select(x => x.PrincipalID).Distinct().ToList());
            var principalDict = principals.ToDictionary(x => x.PrincipalID);

            // Keeps reviewers whose principal is known, not deleted, and either has no
            // AccountEnabled value or has it set to true. An unknown enabled state counts as
            // active.
            reviewers = reviewers.Where(x => principalDict.ContainsKey(x.PrincipalID) && (!principalDict[x.PrincipalID].IsDeleted) && ((principalDict[x.PrincipalID].AccountEnabled == null) ? true : principalDict[x.PrincipalID].AccountEnabled.GetValueOrDefault())).ToList();
            // Counts distinct principals. For example, reviewer A on two policies plus reviewer C
            // gives 2, and a deleted reviewer B is already filtered out.
            var reviewersCount = reviewers.GroupBy(x => x.PrincipalID).Count();

            var settings = new PermissionsReviewSettingsDTO
            {
                IsEnabled = options.Result.IsEnabled,
                IsCollaboratorsEnabled = areCollaboratorsEnabled,
                IsEmailConfigured = isEmailConfigured,
                HasNoAssignedPolicies = !hasAssignedPolicies,
                Schedule = new PermissionsReviewScheduleDTO
                {
                    DueDatePeriod = options.Result.WorkDays,
                    DueDateReminderPeriod = options.Result.ReminderDaysBeforeDueDate,
                    SendReminderBeforeDueDate = options.Result.ShouldSendReminder,
                    StartTime = options.Result.StartDate.ToUniversalTime()
                },
                EmailSettings = new PermissionsReviewEmailSettingsDTO
                {
                    BannerUrl = emailSettings.Result?.EmailBannerUrl ?? AppLinks.HEADER_IMAGE_URL,
                    CustomSubject = emailSettings.Result?.EmailCustomSubject,
                    CustomMessage = emailSettings.Result?.EmailCustomMessage,
                    LogoUrl = globalEmailSettings.LogoUrl
                },
                PolicySettings = new PermissionsReviewPoliciesSettingsDTO
                {
                    NumberOfPolicies = policies.Result.Count(),
                    NumberOfPolicyReviewers = reviewersCount,
                    DefaultPolicyId = defaultPolicyId.Result
                }
            };

            return settings;
        }

        /// <summary>
        /// Values hold the active limits and DefaultValues the built-in ones. Each option is read
        /// with a separate blocking call.
        /// </summary>
        private MasterThrottlingSettingsDto getThrottlingSettings()
        {
            var settings = new MasterThrottlingSettingsDto
            {
                UsePredefinedLimits = _globalOptionsService.GetOption_Bool(OptionIDEnum.UsePredefinedThrottlingLimits).GetAwaiter().GetResult(),
                Values = new ThrottlingSettingsDto
                {
                    RowsThreshold = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfRowsInReportUI).GetAwaiter().GetResult(),
                    AuditRowsThreshold = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfAuditRowsInReportUI).GetAwaiter().GetResult(),
                    ExcelExportedRowsThreshold = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfRowsInReportExport).GetAwaiter().GetResult(),
                    PdfExportedRowsThreshold = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfRowsInReportExportPdf).GetAwaiter().GetResult(),
                    MaximumSitesPerReport = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfSiteCollectionsInReport).GetAwaiter().GetResult(),
                    MaximumUsersPerReport = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfPrincipalsInReport).GetAwaiter().GetResult()
                },
                DefaultValues = new ThrottlingSettingsDto
                {
                    RowsThreshold = _globalOptionsService.GetOption_Integer(OptionIDEnum.DefaultMaxNumberOfRowsInReportUI).GetAwaiter().GetResult(),
                    AuditRowsThreshold = _globalOptionsService.GetOption_Integer(OptionIDEnum.DefaultMaxNumberOfAuditRowsInReportUI).GetAwaiter().GetResult(),
                    ExcelExportedRowsThreshold = _globalOptionsService.GetOption_Integer(OptionIDEnum.DefaultMaxNumberOfRowsInReportExport).GetAwaiter().GetResult(),
                    PdfExportedRowsThreshold = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfRowsInReportExportPdf).GetAwaiter().GetResult(),
                    MaximumSitesPerReport = _globalOptionsService.GetOption_Integer(OptionIDEnum.DefaultMaxNumberOfSiteCollectionsInReport).GetAwaiter().GetResult(),
                    MaximumUsersPerReport = _globalOptionsService.GetOption_Integer(OptionIDEnum.DefaultMaxNumberOfPrincipalsInReport).GetAwaiter().GetResult(),
                },
            };

            return settings;
        }

        /// <summary>
        /// The stored currency code is an integer cast straight to CurrencyCodeEnum, and license
        /// prices are read per tenant.
        /// </summary>
        private LicensesReportsSettingsDTO getLicensesReportsSettings(int tenantId)
        {
            var currencyCode = _globalOptionsService.GetOption_Integer(OptionIDEnum.CurrencyCode).GetAwaiter().GetResult();
            var daysToConsiderInactive = _globalOptionsService.GetOption_Integer(OptionIDEnum.UserInactivityDays).GetAwaiter().GetResult();
            var licenses = _licensesRepository.GetLicensePriceInfos(tenantId).GetAwaiter().GetResult();

            var settings = new LicensesReportsSettingsDTO
            {
                CurrencyCode = (CurrencyCodeEnum)currencyCode,
                DaysToConsiderInactive = daysToConsiderInactive,
                Licenses = licenses
            };

            return settings;
        }

        /// <summary>
        /// Builds the protected-API form answers for the calling user in this tenant, using the
        /// stored web app host name.
        /// </summary>
        public async Task<List<GenericQuestionAnswerDto>> GetProtectedApiFormAnswers(Guid tenantSpId, IPointSecurityContext pointSecurityContext)
        {
            var tenant = await _tenantRepository.GetTenantBySpId(tenantSpId);
            var currentUser = pointSecurityContext.GetUser(tenant.DatabaseId);
            var webAppHostName = await _globalOptionsService.GetOption_String(OptionIDEnum.WebAppHostName);

            var answers = TeamsProtectedApiFormGenerator.GetForm(new List<TenantInfo> { tenant }, currentUser, webAppHostName);
            return answers;
        }

        /// <summary>
        /// Order matters: the current settings are read first so the inactive-content manager can
        /// compare old and new values. The cache is rebuilt only after every write, and the
        /// returned settings are read again from that rebuilt entry.
        /// </summary>
        public async Task<(SettingsDto, bool)> UpdateSettings(Guid tenantSpId, SettingsDto newSettings)
        {
            var tenantInfo = await _tenantRepository.GetTenantBySpId(tenantSpId);
            var currentSettings = await GetSettings(tenantSpId);

            await updateTenantSettings(tenantSpId, newSettings);
            await updateGeneralSettings(newSettings.GeneralSettings);
            await updateEmailSettings(newSettings, tenantInfo.DatabaseId);
            // Runs synchronously and returns a warning when some principals could not be added to
            // roles, plus whether role membership or role settings changed.
            var (accessSettingsResult, userRolesUpdated) = updateSecuritySettings(tenantSpId, newSettings);
            updateAuditLogsSettings(newSettings);
            await updateThrottlingSettings(newSettings);
            await updateLicensesReportsSettings(tenantInfo.DatabaseId, newSettings);
            await _inactiveContentSettingsManager.SaveSettings(tenantInfo, currentSettings.InactiveContentSettings, newSettings, AnalyticsMonitor.Monitor);
            // These three assignments change process-wide logging and SQL command timeouts right
            // away, for every tenant and not only this one.
            LogManager.VerboseLoggingEnabled = newSettings.GeneralSettings.EnableVerboseLogging;
            SSMEntities.DefaultCommandTimeout = newSettings.GeneralSettings.SqlCommandTimeout;
            DapperUtils.SetCommandTimeout(newSettings.GeneralSettings.SqlCommandTimeout);

            // Replaces this tenant's cache entry with freshly loaded settings so the GetSettings
            // call below sees the new values.
            await updateCache(tenantSpId);

            var settings = await GetSettings(tenantSpId);

            if (accessSettingsResult != null)
            {
                // The warning is set on a clone so that the per-request OnSaveInfo is not stored
                // on the cached instance.
                var newSettingsCopy = settings.Clone();
                newSettingsCopy.AccessSettings.OnSaveInfo = accessSettingsResult;

                return (newSettingsCopy, userRolesUpdated);
            }

            return (settings, userRolesUpdated);
        }

        /// <summary>
        /// Returns a delegate rather than a number, so each call reads the current options and the
        /// current time again.
        /// </summary>
        public Func<int> MaxConcurrentSharePointWorkers
        {
            get
            {
                return () =>
                {
                    int offWorkingHours;
                    int duringWorkingHours;
                    try
                    {
                        offWorkingHours = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxConcurrentSharePointWorkersOffWorkingHours).GetAwaiter().GetResult();
                        duringWorkingHours = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxConcurrentSharePointWorkersDuringWorkingHours).GetAwaiter().GetResult();
                    }
                    catch
                    {
                        offWorkingHours = (int)_globalOptionsService.GetDefaultOption(OptionIDEnum.MaxConcurrentSharePointWorkersOffWorkingHours);
                        duringWorkingHours = (int)_globalOptionsService.GetDefaultOption(OptionIDEnum.MaxConcurrentSharePointWorkersDuringWorkingHours);
                    }

                    // Uses local server time. Saturday, Sunday, before 07:00 or from 19:00 onward
                    // count as off hours; Wednesday 18:59 uses the working-hours limit and 19:00
                    // uses the off-hours limit.
                    var currentTime = DateTime.Now;
                    return currentTime.DayOfWeek == DayOfWeek.Saturday || currentTime.DayOfWeek == DayOfWeek.Sunday ||
                           currentTime.Hour < 7 || currentTime.Hour >= 19 ? offWorkingHours : duringWorkingHours;
                };
            }
        }

        /// <summary>
        /// Saves the host, port and HTTPS flag taken from the request URI, then refreshes the valid
        /// audiences so they match the new host name.
        /// </summary>
        public async Task UpdateApplicationUri(Uri requestRequestUri)
        {

            var protocol = requestRequestUri.Scheme + "://" + requestRequestUri.Host;

            int port = requestRequestUri.Port;
            // True when the scheme contains "https" in any letter case.
            bool isHttps = requestRequestUri.Scheme.IndexOf("https", StringComparison.OrdinalIgnoreCase) == -1 ? false : true;

            await _globalOptionsService.UpdateOption(OptionIDEnum.WebAppHostName, protocol);
            await _globalOptionsService.UpdateOption(OptionIDEnum.WebAppPort, port);
            await _globalOptionsService.UpdateOption(OptionIDEnum.WebAppUseHttps, isHttps);

            await _validAudiencesService.UpdateHostName();

        }

        /// <summary>
        /// Loads the tenant again rather than reusing the caller's copy, then stores the OneDrive
        /// auto-discovery and audit-log flags.
        /// </summary>
        private async Task updateTenantSettings(Guid tenantSpId, SettingsDto settings)
        {
            var tenantInfo = await _tenantRepository.GetTenantBySpId(tenantSpId);
            tenantInfo.ScanOneDrive = settings.TenantSpecificSettings.AutodiscoverOneDrive;
            tenantInfo.StoreAuditLogs = settings.TenantSpecificSettings.StoreAuditLogs;
            await _tenantRepository.UpdateTenantSettings(tenantInfo);
        }

        private async Task updateGeneralSettings(GeneralSettingsDto settings)
        {
            await _globalOptionsService.UpdateOption(OptionIDEnum.VerboseLoggingEnabled, settings.EnableVerboseLogging);
            await _globalOptionsService.UpdateOption(OptionIDEnum.SqlCommandTimeout, settings.SqlCommandTimeout);
        }

        /// <summary>
        /// Encrypts the SMTP password on the incoming DTO before storing it, so the caller's object
        /// keeps the encrypted value afterwards. A null EmailSettings leaves the stored email
        /// settings unchanged.
        /// </summary>
        private async Task updateEmailSettings(SettingsDto settings, int tenantId)
        {
            if (settings?.EmailSettings == null)
            {
                return;
            }
            // Read before the update so the email mode that was stored before this save can be
            // compared afterwards.
            var existingEmailSettings = await _tenantOptionsService.GetOption<EmailSettingsDto>(TenantOptionIDEnum.EmailSettings, tenantId);
            var smtpPassword = settings.EmailSettings?.SmtpSettings?.Password;
            if (!string.IsNullOrEmpty(smtpPassword))
            {
                settings.EmailSettings.SmtpSettings.Password = await _encryptionService.EncryptStringAsync(smtpPassword);
            }

            // ensureImageUrl may throw ArgumentException for an invalid image. That happens before
            // UpdateOption, so in that case nothing is stored.
            settings.EmailSettings.LogoUrl = await ensureImageUrl(settings.EmailSettings.LogoUrl);
            await _tenantOptionsService.UpdateOption(TenantOptionIDEnum.EmailSettings, tenantId, settings.EmailSettings);
            // Analytics are reported only when the email mode changes, not on every save.
            if (settings.EmailSettings?.SelectedEmailMode != existingEmailSettings?.SelectedEmailMode)
            {
                AnalyticsMonitor.Monitor.ReportEmailSettingsState(settings.EmailSettings);
            }
        }

        /// <summary>
        /// Changes only apply while audit logs are stored for this tenant. Otherwise the incoming
        /// operation scheme and retention policy are ignored.
        /// </summary>
        private void updateAuditLogsSettings(SettingsDto settings)
        {
            if (settings.TenantSpecificSettings.StoreAuditLogs)
            {
                var newRetentionPolicy = settings.AuditSettings.DataRetentionPolicy;
                var dataRetentionPolicy = _globalOptionsService.GetOption<AlertableDataRetentionPolicy>(OptionIDEnum.AuditLogDataRetentionConfiguration).GetAwaiter().GetResult();

                // Keeps operations whose incoming flag, looked up by lower-case name, differs from
                // the current one, and stores the negated current flag, which equals the incoming
                // value. For example, Collect true with incoming false is stored as false.
                var changesOnly = ManagementConfigurationCache.Instance.OperationConfigurationDictionary.Values
                                    .ToDictionary(
                                        x => x.Name,
                                        x => x.Collect)
                                    .Where(entry => settings.AuditSettings.CurrentConfiguration[entry.Key.ToLowerInvariant()] != entry.Value)
                                    .ToDictionary(entry => entry.Key, entry => !entry.Value);

                if (changesOnly.Any())
                {
                    ManagementConfigurationCache.Instance.UpdateOperationConfigurationScheme(changesOnly);
                }

                // The retention policy is written and reported only when a non-null policy differs
                // from the stored one, as judged by its Equals.
                if (newRetentionPolicy != null && !newRetentionPolicy.Equals(dataRetentionPolicy))
                {
                    _globalOptionsService.UpdateOption(OptionIDEnum.AuditLogDataRetentionConfiguration, settings.AuditSettings.DataRetentionPolicy).GetAwaiter().GetResult();
                    AnalyticsMonitor.Monitor.ReportAuditLogSettings(newRetentionPolicy);
                }
            }
        }

        /// <summary>
        /// Compares each field with the current settings and writes only what changed. Analytics
        /// are reported once if anything changed at all.
        /// </summary>
        private async Task updatePermissionsReviewSettings(TenantInfo tenantInfo, PermissionsReviewSettingsDTO newSettings)
        {
            var settingsChanged = false;
            var currentSettings = await GetPermissionsReviewSettings(tenantInfo.TenantId);
            if (currentSettings.Schedule.SendReminderBeforeDueDate != newSettings.Schedule.SendReminderBeforeDueDate)
            {
                await _permissionsReviewPolicyService.SetShouldSendReminder(tenantInfo.DatabaseId, newSettings.Schedule.SendReminderBeforeDueDate);
                settingsChanged = true;
            }
            var scheduleRecalculationNeeded = false;
            if (currentSettings.Schedule.DueDatePeriod != newSettings.Schedule.DueDatePeriod)
            {
                await _permissionsReviewPolicyService.SetReviewDurationInDays(tenantInfo.DatabaseId, newSettings.Schedule.DueDatePeriod);
                scheduleRecalculationNeeded = true;
                settingsChanged = true;
            }
            if (currentSettings.Schedule.StartTime != newSettings.Schedule.StartTime)
            {
                await _taskRepository.SetPermissionReviewStartDate(tenantInfo.DatabaseId, newSettings.Schedule.StartTime);
                scheduleRecalculationNeeded = true;
                settingsChanged = true;
            }
            if (currentSettings.PolicySettings.DefaultPolicyId != newSettings.PolicySettings.DefaultPolicyId)
            {
                // A default policy id of 0 or below is stored as null, which clears the tenant's
                // default policy.
                await _permissionsReviewPolicyService.SetDefaultPolicy(tenantInfo.DatabaseId, newSettings.PolicySettings.DefaultPolicyId > 0 ? newSettings.PolicySettings.DefaultPolicyId : null);
                settingsChanged = true;
            }
            // Changing the review duration or start date requires the permissions-review task
            // manager to rebuild the schedule. The cast assumes the factory returns that manager
            // type for this category.
            if (scheduleRecalculationNeeded)
            {
                var manager = (PermissionsReviewTaskManager)_taskManagerFactory.GetTaskManager(TaskCategoryEnum.PermissionsReview);
                await manager.EnsurePermissionReviewSchedule(tenantInfo.DatabaseId);
            }
            // Relies on Equals of the email settings DTO to detect a change. A null EmailSettings
            // means no email change.
            var emailSettingsChanged = newSettings.EmailSettings != null && !currentSettings.EmailSettings.Equals(newSettings.EmailSettings);
            if (emailSettingsChanged)
            {
                var bannerImage = await ensureImageUrl(newSettings.EmailSettings.BannerUrl);
                await _taskRepository.SetPermissionsReviewEmailSettings(tenantInfo.DatabaseId, new PermissionsReviewEmailSettingsType
                {
                    EmailBannerUrl = bannerImage,
                    EmailCustomSubject = newSettings.EmailSettings.CustomSubject,
                    EmailCustomMessage = newSettings.EmailSettings.CustomMessage
                });
                // The logo lives in the tenant-wide email settings, which the cache holds, so the
                // tenant's cache entry is dropped to make the next read pick up the new logo.
                if (!currentSettings.EmailSettings.LogoUrl.Equals(newSettings.EmailSettings.LogoUrl))
                {
                    var tenantEmailSettings = await _tenantOptionsService.GetOption<EmailSettingsDto>(TenantOptionIDEnum.EmailSettings, tenantInfo.DatabaseId);
                    tenantEmailSettings.LogoUrl = await ensureImageUrl(newSettings.EmailSettings.LogoUrl);
                    await _tenantOptionsService.UpdateOption(TenantOptionIDEnum.EmailSettings, tenantInfo.DatabaseId, tenantEmailSettings);
                    _settingsCache.TryRemove(tenantInfo.DatabaseId, out _);
                }
                settingsChanged = true;
            }
            if (settingsChanged)
            {
                AnalyticsMonitor.Monitor.ReportPermissionsReviewState(newSettings, tenantInfo.DatabaseId);
            }
        }

        /// <summary>
        /// Returns null or empty input unchanged, throws ArgumentException when the format or size
        /// check fails, keeps a value that is already a URL, and otherwise uploads the image data
        /// to the CDN and returns what the upload returns.
        /// </summary>
        private async Task<string> ensureImageUrl(string imageData)
        {
            if (string.IsNullOrEmpty(imageData))
            {
                return imageData;
            }

            var validataonResult = await ImageHelper.ValidateImage(imageData);

            if (!validataonResult.IsValidFormat || !validataonResult.isValidSize)
            {
                throw new ArgumentException();
            }

            if (imageData.IsUrl())
            {
                return imageData;
            }
            else
            {
                return await ImageHelper.UploadImageToCdn(imageData);
            }
        }

        /// <summary>
        /// Blocks on the tenant lookup and the enterprise update, and works only with the
        /// enterprise part of the access settings.
        /// </summary>
        private (OnSaveInfo AccessSettingsResult, bool WereUserRolesUpdated) updateSecuritySettings(Guid tenantSpId, SettingsDto settings)
        {
            var tenantInfo = _tenantRepository.GetTenantBySpId(tenantSpId).GetAwaiter().GetResult();


            return updateEnterpriseSecuritySettings(tenantInfo, settings.AccessSettings.EnterpriseAccessSettings).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Role statuses and permissions are updated before users are added. Roles are recalculated
        /// once if either step changed something.
        /// </summary>
        private async Task<(OnSaveInfo, bool)> updateEnterpriseSecuritySettings(TenantInfo tenantInfo, EnterpriseAccessSettingsDto settings)
        {
            var userRolesUpdated = false;
            var boolChanges = await updateRoleEnabledStatusesAndAccessSettings(settings);
            var userChanges = await addUsersToEnterpriseRoles(tenantInfo, settings);
            if (boolChanges || userChanges.AreChangesDetected)
            {
                userRolesUpdated = true;
                await _pointRolesService.RecalculatePointRoles();
            }
            if (userChanges.DidFailToInsert)
            {
                // A partial failure is reported with IsError false, so the save still counts as
                // successful, but the message is shown.
                return (new OnSaveInfo()
                {
                    IsError = false,
                    Message = _failedToInsertWarning
                },
                userRolesUpdated);
            }
            return (null, userRolesUpdated);
        }

        /// <summary>
        /// Ensures the picked principals exist, then assigns them to the administrator and global
        /// viewer roles. Any non-empty list counts as a change, even if the users were already
        /// members.
        /// </summary>
        private async Task<AddPrincipalsToRolesResult> addUsersToRoles(TenantInfo tenantInfo, AccessSettingsBase settings)
        {
            var result = new AddPrincipalsToRolesResult() { AreChangesDetected = false, DidFailToInsert = false };
            if (settings.DirectPointAdmins.Any())
            {
                EnsuredPrincipalsResult ensuredPrincipals;
                ensuredPrincipals = await _principalService.EnsurePeoplePickerPrincipals(tenantInfo.DatabaseId, settings.DirectPointAdmins.ToList());
                var pointAdminPrincipalIds = await _pointRolesService.AssignUsersToPointRole((int)PointRoleEnum.PointAdministrators, ensuredPrincipals.EnsuredPrincipals.Select(p => p.PrincipalID));
                // Flags a failure when some principals could not be ensured, or when fewer ids
                // came back than were requested. For example, 3 admins requested and 2 ids
                // returned sets the flag.
                result.DidFailToInsert = ensuredPrincipals.HasPrincipalsThatFailedToEnsure || settings.DirectPointAdmins.Count() != pointAdminPrincipalIds.Count;
                result.AreChangesDetected = true;
            }
            if (settings.DirectPointGlobalViewers.Any())
            {
                EnsuredPrincipalsResult ensuredPrincipals;
                ensuredPrincipals = await _principalService.EnsurePeoplePickerPrincipals(tenantInfo.DatabaseId, settings.DirectPointGlobalViewers.ToList());
                var globalViewerPrincipalIds = await _pointRolesService.AssignUsersToPointRole((int)PointRoleEnum.PointReader, ensuredPrincipals.EnsuredPrincipals.Select(p => p.PrincipalID));
                // |= keeps a failure already recorded for the administrators.
                result.DidFailToInsert |= ensuredPrincipals.HasPrincipalsThatFailedToEnsure || settings.DirectPointGlobalViewers.Count() != globalViewerPrincipalIds.Count;
                result.AreChangesDetected = true;
            }
            return result;
        }

        /// <summary>
        /// Extends addUsersToRoles with the Exchange admin role. Failure flags from all three roles
        /// are combined.
        /// </summary>
        private async Task<AddPrincipalsToRolesResult> addUsersToEnterpriseRoles(TenantInfo tenantInfo, EnterpriseAccessSettingsDto settings)
        {
            var result = await addUsersToRoles(tenantInfo, settings);
            if (settings.DirectPointExchangeAdmins.Any())
            {
                EnsuredPrincipalsResult ensuredPrincipals;
                ensuredPrincipals = await _principalService.EnsurePeoplePickerPrincipals(tenantInfo.DatabaseId, settings.DirectPointExchangeAdmins.ToList());
                var exchangeAdminPrincipalIds = await _pointRolesService.AssignUsersToPointRole((int)PointRoleEnum.PointExchangeAdmin, ensuredPrincipals.EnsuredPrincipals.Select(p => p.PrincipalID));
                result.DidFailToInsert |= ensuredPrincipals.HasPrincipalsThatFailedToEnsure || settings.DirectPointExchangeAdmins.Count() != exchangeAdminPrincipalIds.Count;
                result.AreChangesDetected = true;
            }

            return result;
        }

        /// <summary>
        /// Writes role enabled states, the full-control option and collaborator base permissions
        /// only where they differ from the incoming settings, and returns whether anything was
        /// written.
        /// </summary>
        private async Task<bool> updateRoleEnabledStatusesAndAccessSettings(EnterpriseAccessSettingsDto settings)
        {
            var settingsChanged = false;
            var roles = await _pointRolesService.GetPointRoles();
            var usersSpecificPermissions = await _pointRolesService.GetBasePermissionsForPointRole((int)PointRoleEnum.PointUser);


            var roleReader = roles.FirstOrDefault(r => r.Id == (int)PointRoleEnum.PointReader);
            var roleUser = roles.FirstOrDefault(r => r.Id == (int)PointRoleEnum.PointUser);
            var roleExchangeAdmin = roles.FirstOrDefault(r => r.Id == (int)PointRoleEnum.PointExchangeAdmin);

            var isPointUserReadOnly = usersSpecificPermissions.HasFlag(PointRBSBasePermissionsEnum.Read)
                                && !usersSpecificPermissions.HasFlag(PointRBSBasePermissionsEnum.Manage);
            var isPointUserAllowLicenseReports = usersSpecificPermissions.HasFlag(PointRBSBasePermissionsEnum.Licenses_Read);
            var allowFullControl = await _globalOptionsService.GetOption_Bool(OptionIDEnum.AllowFullControl);

            // A role missing from the list makes the left side null, which never equals a bool, so
            // its status is always written in that case.
            if (roleReader?.IsDisabled != !settings.IsPointGlobalReaderEnabled)
            {
                await _pointRolesService.SetPointRoleStatus((int)PointRoleEnum.PointReader, settings.IsPointGlobalReaderEnabled);
                settingsChanged = true;
            }

            if (roleUser?.IsDisabled != !settings.IsPointCollaboratorsEnabled)
            {
                await _pointRolesService.SetPointRoleStatus((int)PointRoleEnum.PointUser, settings.IsPointCollaboratorsEnabled);
                settingsChanged = true;
            }

            if (roleExchangeAdmin?.IsDisabled != !settings.IsPointExchangeAdminEnabled)
            {
                await _pointRolesService.SetPointRoleStatus((int)PointRoleEnum.PointExchangeAdmin, settings.IsPointExchangeAdminEnabled);
                settingsChanged = true;
            }

            if (allowFullControl != settings.IsPointCollaboratorsAllowFullControl)
            {
                await _globalOptionsService.UpdateOption(OptionIDEnum.AllowFullControl, settings.IsPointCollaboratorsAllowFullControl);
                settingsChanged = true;
            }

            // Collaborator permissions are rebuilt from scratch: always Read, Manage unless
            // read-only, and Licenses_Read when allowed. For example, not read-only with license
            // reports gives Read|Manage|Licenses_Read.
            if (isPointUserReadOnly != settings.IsPointCollaboratorsReadOnly
                || isPointUserAllowLicenseReports != settings.IsPointCollaboratorsAllowLicenseReports)
            {
                var defaultCollaboratorPermissions = PointRBSBasePermissionsEnum.Read;

                if (!settings.IsPointCollaboratorsReadOnly)
                {
                    defaultCollaboratorPermissions |= PointRBSBasePermissionsEnum.Manage;
                }

                if (settings.IsPointCollaboratorsAllowLicenseReports)
                {
                    defaultCollaboratorPermissions |= PointRBSBasePermissionsEnum.Licenses_Read;
                }

                await _pointRolesService.SetBasePermissionsForPointRole((int)PointRoleEnum.PointUser, defaultCollaboratorPermissions);
                settingsChanged = true;
            }

            return settingsChanged;
        }

        /// <summary>
        /// Stores the predefined-limits flag and five of the threshold values from the incoming
        /// settings.
        /// </summary>
        private async Task updateThrottlingSettings(SettingsDto settings)
        {
            await _globalOptionsService.UpdateOption(OptionIDEnum.UsePredefinedThrottlingLimits, settings.ThrottlingSettings.UsePredefinedLimits);
            await _globalOptionsService.UpdateOption(OptionIDEnum.MaxNumberOfRowsInReportUI, settings.ThrottlingSettings.Values.RowsThreshold);
            await _globalOptionsService.UpdateOption(OptionIDEnum.MaxNumberOfRowsInReportExport, settings.ThrottlingSettings.Values.ExcelExportedRowsThreshold);
            await _globalOptionsService.UpdateOption(OptionIDEnum.MaxNumberOfSiteCollectionsInReport, settings.ThrottlingSettings.Values.MaximumSitesPerReport);
            await _globalOptionsService.UpdateOption(OptionIDEnum.MaxNumberOfPrincipalsInReport, settings.ThrottlingSettings.Values.MaximumUsersPerReport);
            await _globalOptionsService.UpdateOption(OptionIDEnum.MaxNumberOfAuditRowsInReportUI, settings.ThrottlingSettings.Values.AuditRowsThreshold);
        }

        /// <summary>
        /// Currency and license prices are always written. A non-positive inactivity period is
        /// skipped, so the stored value stays as it was.
        /// </summary>
        private async Task updateLicensesReportsSettings(int tenantId, SettingsDto settings)
        {
            await _globalOptionsService.UpdateOption(OptionIDEnum.CurrencyCode, settings.LicensesReportsSettings.CurrencyCode);
            await _licensesRepository.UpdateLicensePrices(tenantId, settings.LicensesReportsSettings.Licenses);
            if (settings.LicensesReportsSettings.DaysToConsiderInactive <= 0)
            {
                return;
            }
            await _globalOptionsService.UpdateOption(OptionIDEnum.UserInactivityDays, settings.LicensesReportsSettings.DaysToConsiderInactive);
        }

        /// <summary>
        /// Public and also called from loadSettings, so the version information and feature-usage
        /// flag become part of each tenant's cached settings.
        /// </summary>
        public AppInfoDto GetAppInfo()
        {
            var settingsDto = new AppInfoDto
            {
                
                AppVersion = AppProperties.ApplicationVersion.ToString(),
                DatabaseVersion = AppProperties.DatabaseVersion,
                FeatureUsageEnabled = _globalOptionsService.GetOption_Bool(OptionIDEnum.FeatureUsageEnabled).GetAwaiter().GetResult()
            };
            return settingsDto;
        }

        /// <summary>
        /// Drops every tenant's entry, so the next read for each tenant runs loadSettings again.
        /// The daily timer calls this too.
        /// </summary>
        public void ClearCache()
        {
            _settingsCache.Clear();
        }

        /// <summary>
        /// Builds complete settings, including access settings, and stores them as an
        /// already-evaluated Lazy, replacing any existing entry for the tenant.
        /// </summary>
        private async Task updateCache(Guid tenantSpId)
        {
            var tenantInfo = await _tenantRepository.GetTenantBySpId(tenantSpId);
            var settings = loadSettings(tenantInfo);
            settings.AccessSettings = getAccessSettings(tenantInfo.DatabaseId);
            var lazySettingsValue = new Lazy<SettingsDto>(
                    () => settings,
                    LazyThreadSafetyMode.ExecutionAndPublication
                );

            _settingsCache.AddOrUpdate(tenantInfo.DatabaseId, lazySettingsValue, (tenantId, oldValue) =>
            {
                return lazySettingsValue;
            });
        }

        /// <summary>
        /// Outcome of adding principals to roles: whether any role list was processed, and whether
        /// any principal failed to be ensured or assigned.
        /// </summary>
        private class AddPrincipalsToRolesResult
        {
            public bool AreChangesDetected { get; set; }

            public bool DidFailToInsert { get; set; }
        }
    }
}
