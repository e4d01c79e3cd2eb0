/*
 * Serves as the base for reports that read the analytics service. It lazily creates one Voyager
 * client for the first selected tenant and reuses it for the rest of the instance's life. Preset
 * analytics periods are shifted two days back and turned into a custom range. Before load, a
 * missing service configuration takes priority over an empty result. Helpers enrich top-user and
 * top-object view models with principal details, photos and database names, caching what they find
 * in instance dictionaries. SetupUserDetails must fill the user cache before it starts the
 * per-user photo tasks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Enums;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    public abstract class VoyagerReportBase<TViewModel, TReportData> : ReportBase<TViewModel, TReportData> where TViewModel : class
    {
        /// <summary>
        /// Upper bound on the list SetupTopVisitedObjects accepts; a longer list throws instead of
        /// being read in one batch.
        /// </summary>
        private const int MaxNumberOfTopItems = 5;
        /// <summary>
        /// Number of days subtracted from both ends of every preset period.
        /// </summary>
        private const int AnalyticsCalculationDelayInDays = 2;

        private readonly IVoyagerServiceClientFactory _voyagerServiceClientFactory;
        /// <summary>
        /// Null until the first createVoyagerServiceClient call, then reused.
        /// </summary>
        private IVoyagerServiceClient _voyagerServiceClient;
        /// <summary>
        /// The only preset periods the analytics date conversion accepts; Custom bypasses this set.
        /// </summary>
        private HashSet<DatePeriodEnum> _adjustableDatePeriodValues = new HashSet<DatePeriodEnum>() { DatePeriodEnum.Yesterday, DatePeriodEnum.LastWeek, DatePeriodEnum.LastMonth, DatePeriodEnum.LastQuarter };

        /// <summary>
        /// Compares names case-insensitively; updateUserInfos fills it and SetupUserDetails reads
        /// it, and entries persist across calls on the same instance.
        /// </summary>
        protected readonly Dictionary<string, UserInfo> _principalInfosByUsername = new Dictionary<string, UserInfo>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keyed by database site id plus object Guid, and filled batch by batch in
        /// SetupTopVisitedObjects.
        /// </summary>
        private readonly Dictionary<(int, Guid), SharePointObjectData> _databaseObjectsLookup = new Dictionary<(int, Guid), SharePointObjectData>();
        /// <summary>
        /// Concurrent because parallel setupSingleUserDetails tasks write to it; a null value
        /// records a failed photo load so it is not retried.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _principalPhotosByUsername = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public VoyagerReportBase(IVoyagerServiceClientFactory voyagerServiceClientFactory, ITenantRepository tenantRepository)
            : base(tenantRepository)
        {
            _voyagerServiceClientFactory = voyagerServiceClientFactory;
        }

        /// <summary>
        /// Later calls return the cached client even if the tenant filter has changed since the
        /// first call.
        /// </summary>
        protected IVoyagerServiceClient createVoyagerServiceClient()
        {
            if (_voyagerServiceClient != null) return _voyagerServiceClient;

            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            // Blocks on the tenant lookup with Result, since this method is synchronous.
            var tenant = _tenantRepository.GetTenantGuid(tenantId).Result;

            _voyagerServiceClient = _voyagerServiceClientFactory.CreateClient(tenant, UserContext.FromSecurityContext(_securityContext, tenantId), _cancellationToken);
            return _voyagerServiceClient;
        }

        protected DateFilterDTO getAnalyticsDateFilterValue()
        {
            // Only the first value of the analytics date filter is used.
            var dateFilterEnum = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.AnalyticsDateFilter).First();
            return getAnalyticsDateFilterValue(dateFilterEnum);
        }

        protected DateFilterDTO getAnalyticsDateFilterValue(DatePeriodEnum value)
        {
            return getAnalyticsDateFilterValue(new DateFilterDTO(value));
        }

        /// <summary>
        /// Custom ranges pass through unchanged. Preset ranges are shifted back, so a LastWeek
        /// range from day 10 to day 17 becomes day 8 to day 15, marked Custom.
        /// </summary>
        protected DateFilterDTO getAnalyticsDateFilterValue(DateFilterDTO value)
        {
            // From/To is already set to correct values
            if (value.SelectedDatePeriodEnum == DatePeriodEnum.Custom)
            {
                return value;
            }

            // Advance the calculated dates with a little bit to reduce the search window
            // Users work on an off-hours basis or weekends are usually skipped on the report as results will be empty
            // For the selection built upon the current day, we need to shift it with 2 days only
            if (!_adjustableDatePeriodValues.Contains(value.SelectedDatePeriodEnum))
            {
                // Reached for any period that is neither Custom nor in the adjustable set.
                throw new ArgumentOutOfRangeException($"The selected data range value is not handled within the Analytics Module");
            }

            // force the range to Last Date Range on the private filter - it will be moved as is
            return new DateFilterDTO()
            {
                From = value.From.AddDays(-AnalyticsCalculationDelayInDays),
                To = value.To.AddDays(-AnalyticsCalculationDelayInDays),
                SelectedDatePeriodEnum = DatePeriodEnum.Custom
            };
        }

        protected override ReportStateEnum setReportStateBeforeLoad()
        {
            // Runs the base checks first; only a NoDataAvailable result is replaced, so any other
            // state the base sets wins.
            var baseValue = base.setReportStateBeforeLoad();

            // this way we ensure that extra errors will not override the API connectivity error
            if (baseValue == ReportStateEnum.NoDataAvailable && createVoyagerServiceClient().IsConfigured == false)
            {
                // Creating the client here builds the cached instance if it does not exist yet.
                return ReportStateEnum.ConfigurationMissing;
            }

            return baseValue;
        }

        /// <summary>
        /// NOT thread safe
        /// </summary>
        protected async Task SetupUserDetails(ITenantService tenantService, IPrincipalService principalService, IEnumerable<IUserEntityViewModel> topUsers, int tenantId)
        {
            // Looks up the tenant's directory id, which the app-only Graph authentication below
            // needs.
            var tenantInfo = await tenantService.GetTenantByDatabaseId(tenantId);

            var tenantGraphLoader = GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenantInfo.TenantId));

            // Must finish before the loop, which only handles users already in the cache.
            await updateUserInfos(principalService, topUsers, tenantId);

            var workers = new List<Task>();
            foreach (var result in topUsers)
            {
                // Users with no principal record are skipped and keep their existing view-model
                // values. Lookup is by the requested username, while updateUserInfos stores by
                // returned Name, so the two must match apart from case.
                if (!_principalInfosByUsername.ContainsKey(result.Username)) continue;

                // We should always get a valid Id here, but just to be sure ...
                if (_principalInfosByUsername[result.Username].Id == null) continue;
                // Each task starts at once, so photo loads for all users run concurrently.
                workers.Add(setupSingleUserDetails(tenantGraphLoader, _principalInfosByUsername[result.Username], result));
            }

            // setupSingleUserDetails logs and swallows its own errors, so one failed user does not
            // fail the wait.
            await Task.WhenAll(workers);
        }

        private async Task updateUserInfos(IPrincipalService principalService, IEnumerable<IUserEntityViewModel> topUsers, int tenantId)
        {
            // Only usernames missing from the cache are queried, so repeated calls skip users
            // already resolved.
            var principalIdsToQuery = topUsers.Select(x => x.Username).Where(x => !_principalInfosByUsername.ContainsKey(x)).ToList();
                if (principalIdsToQuery.Any())
                {
                    var foundUsers = await principalService.GetPrincipalsForUsernames(tenantId, principalIdsToQuery);

                    foreach (var user in foundUsers.Values)
                    {
                        // Keeps the first entry for a name and ignores later duplicates in the
                        // response.
                        if (!_principalInfosByUsername.ContainsKey(user.Name))
                        {
                            // Copies the returned principal's fields into a new UserInfo held by
                            // this report's cache.
                            _principalInfosByUsername[user.Name] = new UserInfo()
                            {
                                PrincipalID = user.PrincipalID,
                                Name = user.Name,
                                PrincipalType = user.PrincipalType,
                                DisplayName = user.DisplayName,
                                Email = user.Email,
                                AccountEnabled = user.AccountEnabled,
                                ExternalUser = user.ExternalUser,
                                IsDeleted = user.IsDeleted,
                                IsLicensed = user.IsLicensed,
                                SecurityGroupType = user.SecurityGroupType,
                                Id = user.Id,
                                GroupSharingLinkKindID = user.GroupSharingLinkKindID,
                                LastLoggedIn = user.LastLoggedIn
                            };
                        }
                    }
                }
        }

        protected async Task SetupTopVisitedObjects(ISharePointObjectsRepository sharePointObjectsRepository, List<TopVisitedObjectEntryViewModel> topObjects, int tenantId, Dictionary<Guid, int> spSitesDatabaseIds)
        {
            // to pre-read we need to have FAR less reads than individual reads would involve - 5 to 1 seems fine
            if (topObjects.Count > MaxNumberOfTopItems) throw new InvalidOperationException("This function was never meant to be used with a large number of items");

            // Objects whose site Guid has no database id are left out of the batch read; new Guid
            // throws on a malformed id string.
            var requestedDbObjects = topObjects.Where(x => spSitesDatabaseIds.ContainsKey(new Guid(x.Object.SiteId))).Select(x => (spSitesDatabaseIds[new Guid(x.Object.SiteId)], new Guid(x.Object.ObjectId)));

            var dbObjects = await sharePointObjectsRepository.GetSharePointObjectsByGuidAsync(requestedDbObjects, _cancellationToken);

            // A later read of the same (site, object) key overwrites the earlier entry, and
            // entries from earlier calls stay in the lookup.
            dbObjects.ForEach(x=> _databaseObjectsLookup[(x.SiteId, x.SPGuid)] = x);

            topObjects.ForEach(x =>
            {
                var currentSiteIdGuid = new Guid(x.Object.SiteId);
                var currentObjectIdGuid = new Guid(x.Object.ObjectId);

                // -1 marks the object as unresolved unless a database match is found below.
                x.Object.ObjectDbId = -1;

                // Resolves from the shared lookup, so a match cached by an earlier call also
                // counts.
                if (spSitesDatabaseIds.TryGetValue(currentSiteIdGuid, out var dbSiteId) && _databaseObjectsLookup.TryGetValue((dbSiteId, currentObjectIdGuid), out var dbObject))
                {
                    x.Object.DisplayName = dbObject.Name;
                    x.Object.ObjectDbId = dbObject.Id;
                }
                else
                {
                    // An unresolved object keeps its Voyager display name and the -1 id, and the
                    // failure is only logged.
                    LogManager.WriteEntry($"Error resolving items from Voyager. Site ID: '{x.Object.SiteId}' Object ID: '{x.Object.ObjectId}", EventLogEntryType.Error);
                }
            });
        }

        /// <summary>
        /// Uses the cached photo or loads a 64x64 one by the user's directory Id, which the caller
        /// has checked is not null. Then it copies the photo, principal id and display name onto
        /// the view model. Any failure is logged and the view model keeps whatever it already had.
        /// </summary>
        private async Task setupSingleUserDetails(ITenantGraphLoader tenantGraphLoader, PrincipalInfo userInfo, IUserEntityViewModel userEntity)
        {
            try
            {
                // failed to load the user's photo once - we're not likely to lad the next time either
                if (!_principalPhotosByUsername.TryGetValue(userInfo.Name, out var userPhoto))
                {
                    try
                    {
                        // A throw here skips the assignments below and ends in the outer catch.
                        userPhoto = await tenantGraphLoader.GetUserPhoto(userInfo.Id.Value, "64x64");
                    }
                    finally
                    {
                        // record it even if the call failed; we do not want to call again anyway
                        _principalPhotosByUsername[userInfo.Name] = userPhoto;
                    }
                }

                userEntity.Photo = userPhoto;
                userEntity.Id = userInfo.PrincipalID;
                userEntity.DisplayName = userInfo.DisplayName;
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);
            }
        }

        /// <summary>
        /// Casts the stored numeric type id to the SharePoint enum and uses the shared mapping.
        /// </summary>
        protected ObjectTypeEnum getObjectType(SharePointObjectInfo data)
        {
            return getObjectType((SharePointObjectTypeEnum)data.SPObjectTypeID);
        }

        protected ObjectTypeEnum getObjectType(SharePointObjectData data)
        {
            return getObjectType((SharePointObjectTypeEnum)data.SPObjectTypeID);
        }

        /// <summary>
        /// Document and ListItem both map to ListItem; any other value throws.
        /// </summary>
        protected ObjectTypeEnum getObjectType(SharePointObjectTypeEnum pointType)
        {
            switch (pointType)
            {
                case SharePointObjectTypeEnum.Site:
                    return ObjectTypeEnum.Site;
                case SharePointObjectTypeEnum.Web:
                    return ObjectTypeEnum.Web;
                case SharePointObjectTypeEnum.List:
                    return ObjectTypeEnum.List;
                case SharePointObjectTypeEnum.ListItem:
                case SharePointObjectTypeEnum.Document:
                    return ObjectTypeEnum.ListItem;

                default:
                    throw new ArgumentOutOfRangeException(nameof(pointType), pointType, null);
            }
        }
    }
}
