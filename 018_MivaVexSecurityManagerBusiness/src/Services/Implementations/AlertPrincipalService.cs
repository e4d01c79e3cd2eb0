/*
 * Resolves the people an alert refers to: the users chosen to receive its mail, and the users
 * named in two built-in user-selection filters. On save,
 * EnsureAlertPrincipalsAndTransformFilterValues gathers people-picker entries from mailing lists
 * and filters and ensures them through the principal service. It then rewrites each filter's
 * stored JSON to hold principal IDs instead of pickers. On read, GetPrincipalsFromAlerts turns
 * those stored IDs and the alert mailing lists back into people-picker DTOs.
 * GetUsersToSendAlertMail runs three recipient lookups at once and merges their emails into one
 * case-insensitive set per alert ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Alerts.Filters;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Models;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class AlertPrincipalService : IAlertPrincipalService
    {
        private readonly IPrincipalService _principalService;
        private readonly IMapper _mapper;
        private readonly IAlertRepository _alertRepository;
        private readonly IPointRolesService _pointRolesService;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISitesRepository _sitesRepository;
        /// <summary>
        /// Keys of the advanced filters whose first SelectedIDs entry holds a serialized user
        /// selection; filters with any other key are skipped when principals are read or rewritten.
        /// </summary>
        private readonly HashSet<Guid> _filtersWithPrincipals = new HashSet<Guid>()
        {
            BuiltinFilters.AlertActorUserSelectionFilter,
            BuiltinFilters.AlertTargetUserSelectionFilter
        };

        public AlertPrincipalService(IPrincipalService principalService, 
            IAlertRepository alertRepository,
            IMapper mapper,
            IPointRolesService pointRolesService,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            ISitesRepository sitesRepository)
        {
            _principalService = principalService;
            _alertRepository = alertRepository;
            _mapper = mapper;
            _pointRolesService = pointRolesService;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _sitesRepository = sitesRepository;
        }

        /// <summary>
        /// Must run before the alert instances are persisted, because it changes their filter
        /// values in place. The first SelectedIDs entry of each qualifying filter changes from a
        /// ConfigurationAlertUserSelectionDTO holding people pickers to an AlertUserSelectionDTO
        /// holding principal IDs. The ensure result is returned so the caller can resolve the
        /// mailing-list pickers from the same call.
        /// </summary>
        public async Task<EnsuredPrincipalsResult> EnsureAlertPrincipalsAndTransformFilterValues(int tenantId, List<ManageAlertInstanceDTO> changedAlertInstances)
        {
            var pplPickersToEnsure = new List<PeoplePickerPrincipalDTO>();

            // Get all PePl Pickers for specific mailing user type principals
            foreach (var ai in changedAlertInstances)
            {
                // Only instances flagged for specific mailing users contribute their mail list,
                // and the list is added as is, so duplicate pickers pass through to the ensure
                // call.
                if (ai.HasSpecificMailingUsers)
                {
                    pplPickersToEnsure.AddRange(ai.SpecificUsersMailList);
                }
            }

            // Get all pppl pickers from alert filters
            var (filtersWithPrincipals, filterPeoplePickerPrincipals) = extractPrincipalsFromAlertFilters(changedAlertInstances);
            // Mailing-list and filter pickers are ensured in one batch, so a person named in both
            // places is ensured by a single service call.
            pplPickersToEnsure.AddRange(filterPeoplePickerPrincipals);

            // Ensure people picker principals
            var ensuredPrincipals = await _principalService.EnsurePeoplePickerPrincipals(tenantId, pplPickersToEnsure);

            // filtersWithPrincipals holds the FilterSelection objects that live inside the alert
            // instances, so assigning SelectedIDs[0] below changes the instances themselves. Only
            // filters whose JSON already parsed in extractPrincipalsFromAlertFilters are listed,
            // which is why this second deserialization has no try block.
            foreach (var filterWithPrincipal in filtersWithPrincipals)
            {
                var filterSelection = JsonConvert.DeserializeObject<ConfigurationAlertUserSelectionDTO>(filterWithPrincipal.SelectedIDs[0]);

                // Pickers the ensure call could not resolve come back null and are dropped.
                // Example: a filter naming two pickers, where only one is ensured as principal 42,
                // is rewritten with SpecificUserPrincipalIds [42] and keeps its original Selection
                // value.
                var principalIdsFromPplPickers =
                    filterSelection.SpecificUserPrincipals
                    .Select(pplPicker => ensuredPrincipals.GetEnsuredPrincipal(pplPicker))
                    .Where(p => p != null)
                    .Select(p => p.PrincipalID)
                    .ToList();

                // Transform ppl pickers to the principal IDs
                filterWithPrincipal.SelectedIDs[0] = JsonConvert.SerializeObject(new AlertUserSelectionDTO()
                {
                    Selection = filterSelection.Selection,
                    SpecificUserPrincipalIds = principalIdsFromPplPickers
                }, AppProperties.DefaultJsonFormater);
            }

            return ensuredPrincipals;
        }

        /// <summary>
        /// Reverses the save-time transform: stored principal IDs and mailing-list entries become
        /// people-picker DTOs for display.
        /// </summary>
        public async Task<AlertPrincipalsDTO> GetPrincipalsFromAlerts(
            int tenantId,
            IEnumerable<AlertInstanceDTO> alertInstances)
        {
            var result = new AlertPrincipalsDTO();

            var changedAlertInstances = alertInstances.ToList();

            // Start background tasks
            Task<List<AlertPrincipalInfo>> mailingListUsersTask = GetSpecificMailingListPrincipals(changedAlertInstances);
            // Both lookups are started before the await so their calls overlap; Result is read
            // only after WhenAll, so it does not block.
            Task<Dictionary<int, PrincipalInfo>> filterUsersTask = GetPrincipalsFromAlertFilters(tenantId, changedAlertInstances);
            await Task.WhenAll(mailingListUsersTask, filterUsersTask);

            // Transform mailing list user lookup
            var pplPickerLookupResult = mailingListUsersTask.Result;
            var pplPickerLookup = pplPickerLookupResult.GroupBy(ml => ml.AlertId);
            foreach(var amailGroup in pplPickerLookup)
            {
                // Select is deferred, so each principal is mapped when the caller enumerates this
                // sequence, not at this point. Each AlertPrincipalInfo goes through the
                // PrincipalInfo mapping.
                result.SpecificMailPrincipalsPerAlert[amailGroup.Key] = amailGroup
                    .Select(principal => _mapper.Map<PrincipalInfo, PeoplePickerPrincipalDTO>(principal));
            }

            // Transform filter user principal lookup
            var filterUsersLookupResult = filterUsersTask.Result;
            foreach (var filterPerFilterSelection in filterUsersLookupResult)
            {
                // Filter principals are keyed by principal ID rather than by alert ID, because one
                // principal may appear in the filters of several alerts.
                result.FilterPrincipalsByPrincipalId[filterPerFilterSelection.Key] = 
                    _mapper.Map<PrincipalInfo, PeoplePickerPrincipalDTO>(filterPerFilterSelection.Value);
            }

            return result;
        }

        /// <summary>
        /// Returns recipient emails keyed by alert instance ID. An alert with none of the three
        /// mailing flags gets no entry, while a stakeholder site alert whose owners are not found
        /// gets an empty set.
        /// </summary>
        public async Task<Dictionary<int, HashSet<string>>> GetUsersToSendAlertMail(
            IEnumerable<AlertInstanceDTO> alertInstances)
        {
            var changedAlertInstances = alertInstances.ToList();

            var alertMailLookup = new Dictionary<int, HashSet<string>>();

            //Start background tasks
            Task<List<AlertPrincipalInfo>> specificMailingListTask = GetSpecificMailingListPrincipals(changedAlertInstances);
            Task<List<AlertPrincipalInfo>> pointAdminMailingListTask = GetPointAdminMailingListPrincipals(changedAlertInstances);
            Task<Dictionary<int, HashSet<string>>> ownerMailingListTask = GetSiteOwnerEmailsPerAlertInstance(changedAlertInstances);
            await Task.WhenAll(specificMailingListTask, pointAdminMailingListTask, ownerMailingListTask);

            // Transform mailing list user lookup
            addMailGroupingToDictionary(alertMailLookup, specificMailingListTask.Result.GroupBy(ml => ml.AlertId));
            // Transform point admins lookup
            addMailGroupingToDictionary(alertMailLookup, pointAdminMailingListTask.Result.GroupBy(ml => ml.AlertId));
            // Transform group owner and site admin alert email lookup
            addMailGroupingToDictionary(alertMailLookup, ownerMailingListTask.Result);

            return alertMailLookup;
        }

        /// <summary>
        /// Creates a case-insensitive set the first time an alert ID is seen, then adds that
        /// group's emails; an existing entry is kept and extended.
        /// </summary>
        private void addMailGroupingToDictionary(Dictionary<int, HashSet<string>> targetDictionary, IEnumerable<IGrouping<int, AlertPrincipalInfo>> grouping)
        {
            foreach (var amailGroup in grouping)
            {
                if (!targetDictionary.ContainsKey(amailGroup.Key))
                {
                    targetDictionary[amailGroup.Key] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }

                targetDictionary[amailGroup.Key].AddRange(amailGroup
                    .Select(ml => ml.Email));
            }
        }

        /// <summary>
        /// Overload for sources already grouped into per-alert sets. Those incoming sets may use
        /// the default comparer, but their emails are copied into the case-insensitive target set,
        /// so case variants collapse here.
        /// </summary>
        private void addMailGroupingToDictionary(Dictionary<int, HashSet<string>> targetDictionary, Dictionary<int, HashSet<string>> grouping)
        {
            foreach (var alertId in grouping.Keys)
            {
                if (!targetDictionary.ContainsKey(alertId))
                {
                    targetDictionary[alertId] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }

                targetDictionary[alertId].AddRange(grouping[alertId]);
            }
        }

        /// <summary>
        /// Reads principal IDs from the user-selection filters of every instance and loads them in
        /// one principal-service call. Returns an empty dictionary without calling the service when
        /// the list is null or empty, or when no filter names specific users.
        /// </summary>
        public async Task<Dictionary<int, PrincipalInfo>> GetPrincipalsFromAlertFilters(int tenantId, List<AlertInstanceDTO> alertInstances)
        {
            var ensuredPrincipals = new Dictionary<int, PrincipalInfo>();

            if (CollectionExtensions.IsNullOrEmpty(alertInstances))
            {
                return ensuredPrincipals;
            }

            var principalIdsFromAlert = new HashSet<int>();

            foreach (var ai in alertInstances)
            {
                // An instance with no additional configuration or no advanced filters is skipped
                // by this null-conditional check.
                if (ai.AdditionalConfiguration?.AdvancedFilters?.Any() != true)
                {
                    continue;
                }

                foreach (var advancedFilter in ai.AdditionalConfiguration.AdvancedFilters)
                {
                    // Only the first SelectedIDs entry is read; a filter with no entries is
                    // skipped before indexing, so [0] cannot throw.
                    if (!_filtersWithPrincipals.Contains(advancedFilter.Key) || advancedFilter.Value.SelectedIDs?.Any() != true)
                    {
                        continue;
                    }

                    try
                    {
                        var filterSelection = JsonConvert.DeserializeObject<AlertUserSelectionDTO>(advancedFilter.Value.SelectedIDs[0]);

                        // We don't want to add login names if not applicable
                        if ((filterSelection.Selection != AlertUserSelectionFilterEnum.SpecificUsers &&
                             filterSelection.Selection != AlertUserSelectionFilterEnum.SpecificPOINTRoleMembers) ||
                            filterSelection.SpecificUserPrincipalIds?.Any() != true)
                        {
                            continue;
                        }

                        // The HashSet removes IDs repeated across filters or alerts, so each
                        // principal is requested once.
                        principalIdsFromAlert.AddRange(filterSelection.SpecificUserPrincipalIds);
                    }
                    catch (Exception exception)
                    {
                        // A malformed filter value is logged and skipped, so one bad alert does
                        // not stop the others from resolving.
                        LogManager.WriteException(exception, "Problem while reading principals from alert filters", logToFile: false);
                    }
                }
            }

            // If there are no principal id in any of the filters
            if (!principalIdsFromAlert.Any())
            {
                return ensuredPrincipals;
            }

            var principalResult = await _principalService.GetAllPrincipals(tenantId, principalIdsFromAlert.ToList());

            // If the service returns the same principal ID twice, the later entry overwrites the
            // earlier one.
            foreach (var principal in principalResult)
            {
                ensuredPrincipals[principal.PrincipalID] = principal;
            }

            return ensuredPrincipals;
        }

        /// <summary>
        /// Loads stored mailing-list entries only for alerts whose flags include SpecificUsers; the
        /// repository is not called when no alert has that flag.
        /// </summary>
        public async Task<List<AlertPrincipalInfo>> GetSpecificMailingListPrincipals(IEnumerable<AlertInstanceDTO> alertInstances)
        {
            var alertsWithMailingList = alertInstances
                .Where(ai => ai.AlertMailingUserTypeFlag.HasFlag(AlertMailingUserTypeEnum.SpecificUsers))
                .Select(ai => ai.Id).ToList();

            if (!alertsWithMailingList.Any())
            {
                return new List<AlertPrincipalInfo>();
            }

            var alertMailingListPrincipals = await _alertRepository.GetAlertMailingList(alertsWithMailingList);
            return alertMailingListPrincipals.ToList();
        }

        public async Task<List<AlertPrincipalInfo>> GetPointAdminMailingListPrincipals(List<AlertInstanceDTO> alertInstances)
        {
            var alertInstancesWithPointAdmins = alertInstances
                .Where(ai => ai.AlertMailingUserTypeFlag.HasFlag(AlertMailingUserTypeEnum.PointAdmins)).ToList();

            if (!alertInstancesWithPointAdmins.Any())
            {
                return new List<AlertPrincipalInfo>();
            }

            // Tenant IDs are deduplicated, so role members are fetched once per tenant rather than
            // once per alert.
            var tenantIds = new HashSet<int>(alertInstances.Select(ai => ai.TenantId));

            // Get point admins for all tenants
            var pointAdminsPerTenant = new Dictionary<int, List<PrincipalInfo>>();
            var alertPrincipals = new List<AlertPrincipalInfo>();
            foreach (var tenantId in tenantIds)
            {
                // Requests the members of role ID 1 and reads the list stored under key 1 of the
                // returned dictionary; the indexer throws if the service omits that key.
                var pointAdmins = (await _pointRolesService.GetRoleMembers(
                    new List<int>()
                    {
                        1
                    }, tenantId)
                )[1];

                pointAdminsPerTenant.Add(tenantId, pointAdmins);
            }

            // Each admin is mapped to a new AlertPrincipalInfo for every alert of that tenant that
            // asks for admins, and the later GroupBy on AlertId keeps these copies apart.
            foreach (var alertInstance in alertInstancesWithPointAdmins)
            {
                var pointAdminsFound = pointAdminsPerTenant.TryGetValue(alertInstance.TenantId, out var pointAdmins);

                if (pointAdminsFound)
                {
                    pointAdmins.ForEach(a =>
                    {
                        var alertPrincipal = _mapper.Map<PrincipalInfo, AlertPrincipalInfo>(a);
                        alertPrincipal.AlertId = alertInstance.Id;
                        alertPrincipals.Add(alertPrincipal);
                    });
                }
            }
            return alertPrincipals;
        }

        /// <summary>
        /// Collects owner emails for stakeholder-flagged alerts: site administrators for ordinary
        /// sites and group owners for sites connected to unified groups. Only SiteAlertInstanceDTO
        /// instances are handled; other stakeholder-flagged instances get no entry.
        /// </summary>
        public async Task<Dictionary<int, HashSet<string>>> GetSiteOwnerEmailsPerAlertInstance(List<AlertInstanceDTO> alertInstances)
        {
            var alertsWithOwnersMailing = alertInstances
                .Where(ai => ai.AlertMailingUserTypeFlag.HasFlag(AlertMailingUserTypeEnum.Stakeholders)).ToList();

            if (!alertsWithOwnersMailing.Any())
            {
                return new Dictionary<int, HashSet<string>>();
            }

            // Get all site information
            var siteAlerts = new List<SiteAlertInstanceDTO>();
            var groupAlerts = new List<SiteAlertInstanceDTO>();
            foreach (var alertInstance in alertsWithOwnersMailing)
            {
                if (alertInstance is SiteAlertInstanceDTO siteAlertInstance)
                {
                    if (siteAlertInstance.SiteType.IsUnifiedGroup())
                    {
                        groupAlerts.Add(siteAlertInstance);
                    }
                    else
                    {
                        siteAlerts.Add(siteAlertInstance);
                    }
                }
            }

            // Get owner emails for all sites from external sources
            var groupData = (await _unifiedGroupsRepository
                .GetUnifiedGroupByConnectedSiteIdAsync(groupAlerts.Select(ga => ga.SiteId).Distinct())).ToList();

            // Limits the group IDs passed to GetGroupOwner to those within the global read
            // permissions.
            var userGroupPermissions = PointUserPermissionsBase<PointUserGroupPermissions>
                                        .GetGlobalReadPermissions()
                                        .IntersectWith(groupData.Select(g => g.ID));

            var groupOwnersTask = _unifiedGroupsRepository.GetGroupOwner(userGroupPermissions);
            // Site admins are fetched only when there are ordinary site alerts; otherwise an
            // already completed empty result is used, so WhenAll can still await both tasks.
            var siteAdminsTask = siteAlerts.Any()
                                    ? _sitesRepository.GetSiteAdmins(new FilterValue<int>(siteAlerts.Select(s => s.SiteId).Distinct()))
                                    : Task.FromResult(Enumerable.Empty<SiteAdminsDTO>());
            await Task.WhenAll(groupOwnersTask, siteAdminsTask);

            // Only what we need
            var grouptDataLookup = groupData
                .Where(g => g.ConnectedSiteCollectionID.HasValue)
                .ToDictionary(g => g.ConnectedSiteCollectionID, g => g.ID);

            // This should be executed right after bulk retrieval
            var groupOwnersLookup = groupOwnersTask.Result.ToLookup(go => go.GroupId, go => go.Email);
            // Only user-type admins contribute emails, and other principal types are dropped. An
            // ILookup returns an empty sequence for a missing key, so a site without admins or a
            // group without owners adds nothing instead of throwing.
            var siteAdminsLookup = siteAdminsTask.Result.Where(sa => sa.PrincipalType == PrincipalTypeEnum.User)
                                                        .ToLookup(sa => sa.SiteCollectionID, sa => sa.Email);

            // Distribute information per site
            var emailsPerAlert = new Dictionary<int, HashSet<string>>();
            // These sets use the default comparer; case-insensitive merging happens when
            // GetUsersToSendAlertMail copies them.
            foreach (var siteAlert in siteAlerts)
            {
                if (!emailsPerAlert.ContainsKey(siteAlert.Id))
                {
                    emailsPerAlert[siteAlert.Id] = new HashSet<string>();
                }

                emailsPerAlert[siteAlert.Id].AddRange(siteAdminsLookup[siteAlert.SiteId]);
            }

            foreach (var groupAlert in groupAlerts)
            {
                if (!emailsPerAlert.ContainsKey(groupAlert.Id))
                {
                    emailsPerAlert[groupAlert.Id] = new HashSet<string>();
                }

                // The alert's site ID is mapped to its group through the lookup built above, which
                // keeps only groups with a connected site ID. A group alert with no match keeps
                // its empty set.
                if (!grouptDataLookup.TryGetValue(groupAlert.SiteId, out var groupId))
                {
                    continue;
                }
                
                // Group owners is treated as an OR mailing user type in conjunction with site admins
                emailsPerAlert[groupAlert.Id].AddRange(groupOwnersLookup[groupId]);
            }

            return emailsPerAlert;
        }

        /// <summary>
        /// Reads the tenant's special security groups and returns up to two of them, keyed by
        /// filter type and matched by fixed login names. A type with no matching group is absent
        /// from the result.
        /// </summary>
        public async Task<Dictionary<EveryoneGroupsTypeFilterEnum, GroupInfo>> GetEveryoneGroupsFromAlertFilters(int tenantId)
        {
            var selectedEveryoneGroupsGroupInfo = new Dictionary<EveryoneGroupsTypeFilterEnum, GroupInfo>();
            // Get all possible everyone groups from the tenancy
            var groupInfos = (await _principalService.GetSpecialSecurityGroups(tenantId, System.Threading.CancellationToken.None)).ToList();
            // Either of two exact login names selects a group, and the first group that matches is
            // used.
            var everyoneGroup = groupInfos.FirstOrDefault(sg => sg.LoginName == "c:0(.s|true" || sg.LoginName == "everyone");
            if (everyoneGroup != null)
            {
                selectedEveryoneGroupsGroupInfo.Add(EveryoneGroupsTypeFilterEnum.EveryoneExceptGuests, everyoneGroup);
            }

            // Matched by prefix, so any group whose login name begins with this value qualifies,
            // and the first one found is used.
            var everyoneExceptExternalUsers = groupInfos.FirstOrDefault(sg => sg.LoginName.StartsWith("c:0-.f|rolemanager|spo-grid-all-users"));
            if (everyoneExceptExternalUsers != null)
            {
                selectedEveryoneGroupsGroupInfo.Add(EveryoneGroupsTypeFilterEnum.EveryoneExceptExternalUsers, everyoneExceptExternalUsers);
            }

            return selectedEveryoneGroupsGroupInfo;
        }

        /// <summary>
        /// Save-time counterpart of GetPrincipalsFromAlertFilters. It applies the same filter-key,
        /// selection-mode and non-empty checks, but reads people pickers instead of IDs. It also
        /// returns the FilterSelection objects by reference, so the caller can rewrite them.
        /// </summary>
        private (List<FilterSelection> filtersWithPrincipals, List<PeoplePickerPrincipalDTO> filterPeoplePickerPrincipals) extractPrincipalsFromAlertFilters(List<ManageAlertInstanceDTO> changedAlertInstances)
        {
            var filtersWithPrincipals = new List<FilterSelection>();
            var filterPeoplePickerPrincipals = new List<PeoplePickerPrincipalDTO>();

            foreach (var cai in changedAlertInstances.Select(cai => cai.AdditionalConfiguration))
            {
                if (cai?.AdvancedFilters?.Any() != true)
                {
                    continue;
                }

                foreach (var advancedFilter in cai.AdvancedFilters)
                {
                    if (!_filtersWithPrincipals.Contains(advancedFilter.Key) || advancedFilter.Value.SelectedIDs?.Any() != true)
                    {
                        continue;
                    }

                    try
                    {
                        var filterSelection = JsonConvert.DeserializeObject<ConfigurationAlertUserSelectionDTO>(advancedFilter.Value.SelectedIDs[0]);

                        // We don't want to add login names if not applicable
                        if ((filterSelection.Selection != AlertUserSelectionFilterEnum.SpecificUsers &&
                             filterSelection.Selection != AlertUserSelectionFilterEnum.SpecificPOINTRoleMembers) || 
                            filterSelection.SpecificUserPrincipals?.Any() != true)
                        {
                            continue;
                        }

                        filterPeoplePickerPrincipals.AddRange(filterSelection.SpecificUserPrincipals);
                        // A filter is recorded only after its pickers are added, so every listed
                        // filter has JSON that parsed and pickers that go into the ensure call.
                        filtersWithPrincipals.Add(advancedFilter.Value);
                    }
                    catch (Exception exception)
                    {
                        // A value that fails to parse is logged and left unchanged, because it
                        // never reaches filtersWithPrincipals and so is not rewritten.
                        LogManager.WriteException(exception, "Problem while reading principals from alert filters", logToFile: false);
                    }
                }
            }

            return (filtersWithPrincipals, filterPeoplePickerPrincipals);
        }
    }
}
