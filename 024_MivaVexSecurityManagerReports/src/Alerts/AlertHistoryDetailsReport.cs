/*
 * Rebuilds the detail rows behind one triggered alert and maps them into grid rows. The rows come
 * from running the audit query saved with that alert's history record again.
 * loadDataAndAdditionalDataInternal reads the tenant and history id from the filters. It loads the
 * history record and the current user's alert instances at the same time, then picks the alert
 * instance. It builds an alert and its context for that one instance, feeds it the raw audit data
 * and asks it for details. mapDetailsToViewModel picks a mapper from the runtime type of the first
 * detail, and each mapper adds site, list, group or team lookups before mapPerformedUser runs. The
 * additional data returns the alert instance and whether the user may edit it.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.DTO.Alerts.History;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.AdditionalDataModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.Standard.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace MivaVex.SecurityManager.Reports.Alerts
{
    [ReportDescriptor(ReportTypeEnum.AlertHistoryDetails, "Triggered Alert Details")]
    public class AlertHistoryDetailsReport : ReportBase<AlertHistoryDetailsGridViewModelBase, IEnumerable<AlertHistoryDetailsGridViewModelBase>, AlertHistoryDetailsAdditionalData>
    {
        private readonly IAlertService _alertService;
        private readonly IAlertHistoryService _alertHistoryService;
        private readonly IAuditService _auditService;
        private readonly IAlertFactory _alertFactory;
        private readonly IAlertContextFactory _alertContextFactory;
        private readonly IAuditDataMapper _auditDataMapper;
        private readonly ISitesRepository _sitesRepository;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly IMapper _mapper;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        
        public AlertHistoryDetailsReport(ITenantRepository tenantRepository,
            IAuditService auditService,
            IAlertService alertService,
            IAlertHistoryService alertHistoryService,
            IAlertFactory alertFactory,
            IAlertContextFactory alertContextFactory,
            ISitesRepository sitesRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper,
            ISharePointObjectsRepository sharePointObjectsRepository) : base(tenantRepository)
        {
            _alertService = alertService;
            _alertHistoryService = alertHistoryService;
            _auditService = auditService;
            _alertFactory = alertFactory;
            _alertContextFactory = alertContextFactory;
            _sitesRepository = sitesRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _mapper = mapper;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            // The audit mapper is built here rather than injected;
            // loadDataAndAdditionalDataInternal passes it to ProcessAuditData along with the raw
            // audit rows.
            _auditDataMapper = new CosmosAuditMapper();
            ReportSettings.ControlType = ReportControlTypeEnum.HistoricReports;
            
            // Registering this filter is what gives loadDataAndAdditionalDataInternal a history id
            // to read. It needs at least one value that parses as a Guid, or First or Guid.Parse
            // throws.
            registerFilter(BuiltinFilters.AlertHistoryIdFilter);
        }

        protected override async Task<(IEnumerable<AlertHistoryDetailsGridViewModelBase>, AlertHistoryDetailsAdditionalData)> loadDataAndAdditionalDataInternal()
        {
            // With no tenant filter value, FirstOrDefault yields 0 and both alert service calls
            // receive tenant 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var alertHistoryId = Guid.Parse(_currentFilters.GetFilterValue<string>(BuiltinFilters.AlertHistoryIdFilter).First());

            // Both tasks are started before either is awaited, so the permission-filtered instance
            // list and the history record load at the same time.
            Task<IEnumerable<AlertInstanceDTO>> userAlertInstancesTask = _alertService.GetAllAlertInstances(tenantId, _securityContext);
            Task<AlertHistoryDetailsDTO> alertHistoryDetailsTask = _alertHistoryService.GetAlertHistoryDetails(alertHistoryId);

            await Task.WhenAll(userAlertInstancesTask, alertHistoryDetailsTask);

            AlertHistoryDetailsDTO alertHistoryDetails = alertHistoryDetailsTask.Result;

            // Permission is judged only by whether the instance named in the history record
            // appears in the list filtered by _securityContext. The same flag later becomes
            // CanEditAlert.
            bool hasPermissionsForAlert = userAlertInstancesTask.Result.Any(uai => uai.Id == alertHistoryDetails.AlertInstanceId);

            AlertInstanceDTO alertInstanceDTO;
            
            // The fallback call omits the security context and still uses First, so it throws if
            // the instance id is not in the tenant's full list either.
            if (!hasPermissionsForAlert)
            {
                // The user no longer has permissions to the alert or it's deleted
                alertInstanceDTO = (await _alertService.GetAllAlertInstances(tenantId)).First(ai=>ai.Id == alertHistoryDetails.AlertInstanceId);
            }
            else
            {
                // Both the user permissions list or alert list are safe to use.
                alertInstanceDTO = userAlertInstancesTask.Result.First(ai => ai.Id == alertHistoryDetails.AlertInstanceId);
            }

            alertInstanceDTO.AdditionalConfiguration = null; // The additional configuration may cause a conversion error in some alerts
            // The alert is built from the instance's type and DTO after AdditionalConfiguration
            // was cleared, so it runs without that configuration.
            IAlert alert = _alertFactory.CreateAlert(alertInstanceDTO.Type, alertInstanceDTO);
            // The context is built for a list holding only this instance, so any data it prepares
            // covers just this alert.
            IAlertContext alertContext = await _alertContextFactory.CreateAlertContext(tenantId, new List<AlertInstanceDTO> { alertInstanceDTO});
            // The saved audit query is turned back from JSON into a queryable. Replaying it
            // fetches the audit events linked to this history entry.
            AlertHistoryQueryable auditQuery = AlertHistoryQueryable.GetAuditQueryFromJSON(alertHistoryDetails.AuditQuery);
            
            // GetCosmosRawAuditData is called on the concrete CosmosAuditService type, so
            // _auditService must hold that type for this line to work.
            var auditData = (_auditService as CosmosAuditService).GetCosmosRawAuditData(auditQuery, _cancellationToken);
            // ProcessAuditData has to run before GenerateAlertDetails, because the details are
            // produced from the data fed in here; ToList loads the whole result first.
            alert.ProcessAuditData(auditData.ToList(), _auditDataMapper, alertContext);
            
            var details = alert.GenerateAlertDetails();
            IEnumerable<AlertHistoryDetailsGridViewModelBase> mappedDetails = await mapDetailsToViewModel(tenantId, details.ToList(), alertHistoryDetails);

            // Rows are sorted newest first by PerformedOn after mapping, whichever mapper produced
            // them.
            return (mappedDetails.OrderByDescending(vm => vm.PerformedOn), mapAdditionalData(alertHistoryDetails, alertInstanceDTO, hasPermissionsForAlert));
        }

        /// <summary>
        /// AutoMapper fills the fields that come from the history DTO. AfterMap then adds two
        /// values the DTO does not carry: the resolved instance and the permission flag.
        /// </summary>
        private AlertHistoryDetailsAdditionalData mapAdditionalData(AlertHistoryDetailsDTO alertHistoryDetails, AlertInstanceDTO alertInstance, bool hasPermissionsForAlert)
        {
            return _mapper.Map<AlertHistoryDetailsDTO, AlertHistoryDetailsAdditionalData>(alertHistoryDetails, opt =>
            {
                opt.AfterMap((src, dest) =>
                {
                    dest.AlertInstance = alertInstance;
                    dest.CanEditAlert = hasPermissionsForAlert;
                });
            });
        }

        protected override List<MivaVex.SecurityManager.Base.Reports.ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            //The data type is needed to generate the column definitions. Use the first data record to determine the type
            var firstRecord = GeneratedData.FirstOrDefault();
            // The rows are subclasses of AlertHistoryDetailsGridViewModelBase, so the columns
            // follow the first row's concrete type. For example, team rows yield
            // TeamAlertHistoryDetailsGridViewModel columns; with no rows the caller's dataType is
            // passed on unchanged.
            return firstRecord == null ? base.generateReportColumnDefinitions(dataType) : base.generateReportColumnDefinitions(firstRecord.GetType());
        }

        /// <summary>
        /// Every detail is assumed to share the first one's type, since each case casts the whole
        /// list. One detail of a different type would make Cast throw InvalidCastException.
        /// </summary>
        private async Task<IEnumerable<AlertHistoryDetailsGridViewModelBase>> mapDetailsToViewModel(int tenantId, List<AlertDetailsDataBase> details, AlertHistoryDetailsDTO historyDetails)
        {
            // An empty list, or a null first element, gives an empty result instead of reaching
            // the type switch.
            if (details.FirstOrDefault() == null)
            {
                return new List<AlertHistoryDetailsGridViewModelBase>();
            }
            
            // SpObjectAlertDetailsData must derive from SiteAlertDetailsData to meet
            // mapSiteDetailsToViewModel's constraint. Its case therefore has to come before the
            // site case, or the site case would catch those details with the wrong view model.
            switch (details.FirstOrDefault())
            {
                case SharePointListAlertDetailsData _:
                    return await mapSharePointListDetailsToViewModel(tenantId, details.Cast<SharePointListAlertDetailsData>().ToList(), historyDetails);
               case SpObjectAlertDetailsData _:
                    return await mapSiteDetailsToViewModel<SpObjectAlertHistoryDetailsGridViewModel, SpObjectAlertDetailsData>(tenantId, details.Cast<SpObjectAlertDetailsData>().ToList(), historyDetails);
                case SiteAlertDetailsData _:
                    return await mapSiteDetailsToViewModel<SiteAlertHistoryDetailsGridViewModel, SiteAlertDetailsData>(tenantId, details.Cast<SiteAlertDetailsData>().ToList(), historyDetails);
                case GroupAndTeamAlertDetailsData _:
                    return await mapGroupAndTeamDetailsToViewModel(tenantId, details.Cast<GroupAndTeamAlertDetailsData>().ToList(), historyDetails);
                case TeamAlertDetailsData _:
                    return await mapTeamDetailsToViewModel(tenantId, details.Cast<TeamAlertDetailsData>().ToList(), historyDetails);
                case UserActivityAlertDetailsData _:
                    return await mapUserActivityDetailsToViewModel<UserActivityAlertHistoryDetailsGridViewModel, UserActivityAlertDetailsData>(tenantId, details.Cast<UserActivityAlertDetailsData>().ToList(), historyDetails);
                case UserAndRoleAlertDetailsData _:
                    return await mapUserActivityDetailsToViewModel<UserAndRoleAlertHistoryDetailsGridViewModel, UserAndRoleAlertDetailsData>(tenantId, details.Cast<UserAndRoleAlertDetailsData>().ToList(), historyDetails);
                default:
                    // Any other detail type is rejected, so a new alert detail type needs its own
                    // case here.
                    throw new ArgumentOutOfRangeException($"Alert history details report doesn't support {details.FirstOrDefault().GetType()}");

            }
        }

        private async Task<IEnumerable<SharePoinListAlertHistoryDetailsGridViewModel>> mapSharePointListDetailsToViewModel(int tenantId, List<SharePointListAlertDetailsData> details, AlertHistoryDetailsDTO historyDetails)
        {
            // A missing SiteDatabaseId is collected as -1 rather than dropped, so the id list has
            // one entry per distinct value, including the no-site case.
            var siteDetailsDatabaseIds = details.Select(d=>d.SiteDatabaseId ?? -1).Distinct().ToList();

            // The site ids are intersected with the global read permission set before the
            // repository call; the resulting site infos are matched to details by DatabaseId
            // further down.
            Task<IEnumerable<SiteInfo>> siteInfosTask =  _sitesRepository.GetAllSiteInfosAsync(tenantId, PointUserPermissionsBase<PointUserSitePermissions>.GetGlobalReadPermissions().IntersectWith(siteDetailsDatabaseIds), _cancellationToken);
            // The list lookup is sent only for details that have a site id, as (site id, list
            // GUID) pairs. It runs at the same time as the site lookup.
            Task<List<SharePointObjectData>> listInfosTask = _sharePointObjectsRepository.GetSharePointObjectsByGuidAsync(details.Where(d=>d.SiteDatabaseId.HasValue).Select(d=>(d.SiteDatabaseId.Value, d.ListGuid)), _cancellationToken);
            
            await Task.WhenAll(siteInfosTask, listInfosTask);
            var siteInfos = siteInfosTask.Result.ToList();
            var listInfos = listInfosTask.Result;
            
            var list = new List<SharePoinListAlertHistoryDetailsGridViewModel>();
            foreach (var detail in details)
            {
                // A detail with a null SiteDatabaseId never equals an int DatabaseId, so it ends
                // with no siteInfo.
                var siteInfo = siteInfos.FirstOrDefault(x => x.DatabaseId == detail.SiteDatabaseId);
                // Lists are matched by GUID alone; the site id sent in the request plays no part
                // in this match.
                var listInfo = listInfos.FirstOrDefault(x => x.SPGuid == detail.ListGuid);
                
                list.Add(_mapper.Map<SharePointListAlertDetailsData, SharePoinListAlertHistoryDetailsGridViewModel>(detail, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        // Each fallback keeps something readable: an unknown site shows its URL,
                        // an unknown list keeps the name AutoMapper copied, and an unknown list
                        // URL shows "N/A".
                        dest.SiteName = siteInfo?.SiteName ?? detail.SiteUrl;
                        dest.SiteDatabaseId = siteInfo?.DatabaseId;
                        dest.ListName = listInfo?.Name ?? dest.ListName;
                        dest.ListFullUrl = listInfo?.Url ?? "N/A";
                        mapPerformedUser(historyDetails, src, dest);
                    });
                }));
            }

            return list;
        }

        private async Task<IEnumerable<TViewModel>> mapSiteDetailsToViewModel<TViewModel, TDetailsData>(int tenantId, List<TDetailsData> details, AlertHistoryDetailsDTO historyDetails)
        where TViewModel : SiteAlertHistoryDetailsGridViewModel
        where TDetailsData : SiteAlertDetailsData
        {
            // A GUID lookup is only needed for details without a database id; details with an id
            // are resolved by id below.
            var siteDetailsDatabaseGuids = details.Where(d=>d.SiteDatabaseId == null &&  d.SiteGuid != null).Select(d=>d.SiteGuid.Value).Distinct().ToList();
            Dictionary<Guid, SiteInfoBase> siteInfoLiteByGuid = new Dictionary<Guid, SiteInfoBase>();
            // The repository call is skipped when no detail needs it; the same check guards the id
            // lookup below.
            if (siteDetailsDatabaseGuids.Any())
            {
                (await _sitesRepository.GetConnectedSiteCollectionsBySiteGuid(siteDetailsDatabaseGuids, _cancellationToken)).ForEach(si => siteInfoLiteByGuid[si.Guid] = si);
            }

            var siteDetailsDatabaseIds = details.Where(d=>d.SiteDatabaseId.HasValue).Select(d=>d.SiteDatabaseId.Value).Distinct().ToList();
            Dictionary<int, SiteInfoBase> siteInfoLiteById = new Dictionary<int, SiteInfoBase>();
            if (siteDetailsDatabaseIds.Any())
            {
                (await _sitesRepository.GetAllSiteInfosAsync(tenantId, PointUserPermissionsBase<PointUserSitePermissions>.GetGlobalReadPermissions().IntersectWith(siteDetailsDatabaseIds), _cancellationToken)).ForEach(si => siteInfoLiteById[si.DatabaseId] = si);
            }
            
            var list = new List<TViewModel>();
            foreach (var detail in details)
            {
                SiteInfoBase siteInfo = null;

                // The id lookup wins over the GUID lookup. The ?? 0 and ?? Guid.Empty only supply
                // a non-null key, and a detail found in neither dictionary keeps siteInfo null.
                if (siteInfoLiteById.ContainsKey(detail.SiteDatabaseId ?? 0))
                {
                    siteInfo = siteInfoLiteById[detail.SiteDatabaseId ?? 0];
                }
                else if (siteInfoLiteByGuid.ContainsKey(detail.SiteGuid ?? Guid.Empty))
                {
                    siteInfo = siteInfoLiteByGuid[detail.SiteGuid ?? Guid.Empty];
                }
                

                list.Add(_mapper.Map<TDetailsData, TViewModel>(detail, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        // For an unresolved site the grid shows the detail's URL as the name and
                        // leaves SiteDatabaseId null.
                        dest.SiteName = siteInfo?.SiteName ?? detail.SiteUrl;
                        dest.SiteDatabaseId = siteInfo?.DatabaseId;
                        mapPerformedUser(historyDetails, src, dest);
                    });
                }));
            }

            return list;
        }
        
        private async Task<IEnumerable<GroupAndTeamAlertHistoryDetailsGridViewModel>> mapGroupAndTeamDetailsToViewModel(int tenantId, List<GroupAndTeamAlertDetailsData> details, AlertHistoryDetailsDTO historyDetails)
        {
            // Groups are looked up only for details that lack a site id and have a group GUID.
            // Details that already carry a site keep their own site data.
            var detailGroupsGuids = details.Where(d=>d.SiteDatabaseId == null && d.GroupGuid != null).Select(d=>d.GroupGuid.Value).Distinct().ToList();

            var groupInfoByGuid = new Dictionary<Guid, MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup.UnifiedGroupData>();
            if (detailGroupsGuids.Any())
            {
                (await _unifiedGroupsRepository.GetUnifiedGroupByGroupIdsAsync(tenantId, detailGroupsGuids))
                    .ForEach(gi => { groupInfoByGuid[gi.GroupObjectID] = gi; });
            }

            var list = new List<GroupAndTeamAlertHistoryDetailsGridViewModel>();
            foreach (var detail in details)
            {
                var connectedSiteDatabaseId = detail.SiteDatabaseId;
                var connectedSiteUrl = detail.SiteUrl;

                // When the group is found, its connected site replaces the detail's values. For
                // example, a detail with a null site id and a known group GUID takes the group's
                // ConnectedSiteCollectionID and URL.
                if (groupInfoByGuid.ContainsKey(detail.GroupGuid ?? Guid.Empty))
                {
                    var gi = groupInfoByGuid[detail.GroupGuid ?? Guid.Empty];
                    connectedSiteDatabaseId = gi.ConnectedSiteCollectionID;
                    connectedSiteUrl = gi.ConnectedSiteCollectionUrl;
                }
                
                list.Add(_mapper.Map<GroupAndTeamAlertDetailsData, GroupAndTeamAlertHistoryDetailsGridViewModel>(detail, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        // GroupName, SiteDatabaseId and SiteUrl are set again in AfterMap, so
                        // these values override whatever the AutoMapper profile produced.
                        dest.GroupName = detail.GroupName;
                        dest.SiteDatabaseId = connectedSiteDatabaseId;
                        dest.SiteUrl = connectedSiteUrl;
                        mapPerformedUser(historyDetails, src, dest);
                    });
                }));
            }

            return list;
        }
        
        private async Task<IEnumerable<TeamAlertHistoryDetailsGridViewModel>> mapTeamDetailsToViewModel(int tenantId, List<TeamAlertDetailsData> details, AlertHistoryDetailsDTO historyDetails)
        {
            // Teams are keyed by the audit team GUID string, not a Guid. Empty strings are
            // excluded along with null ones.
            var detailTeamsGuids = details.Where(d=>d.SiteDatabaseId == null && !string.IsNullOrEmpty(d.AuditTeamGuid)).Select(d=>d.AuditTeamGuid).Distinct().ToList();

            var teamInfosByGuid = new Dictionary<string, MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup.UnifiedGroupData>();
            if (detailTeamsGuids.Any())
            {
                (await _unifiedGroupsRepository.GetTeamsByAuditTeamGuids(tenantId, detailTeamsGuids, _cancellationToken))
                    .ForEach(ti => { teamInfosByGuid[ti.AuditTeamGuid] = ti; });
            }

            var list = new List<TeamAlertHistoryDetailsGridViewModel>();
            foreach (var detail in details)
            {
                var connectedSiteDatabaseId = detail.SiteDatabaseId;
                var connectedSiteUrl = detail.SiteUrl;

                // The null check comes first because a Dictionary with string keys throws on a
                // null key. The group mapper avoids this by substituting Guid.Empty.
                if (detail.AuditTeamGuid != null && teamInfosByGuid.ContainsKey(detail.AuditTeamGuid))
                {
                    var gi = teamInfosByGuid[detail.AuditTeamGuid];
                    connectedSiteDatabaseId = gi.ConnectedSiteCollectionID;
                    connectedSiteUrl = gi.ConnectedSiteCollectionUrl;
                }

                list.Add(_mapper.Map<TeamAlertDetailsData, TeamAlertHistoryDetailsGridViewModel>(detail, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        dest.TeamName = detail.TeamName;
                        dest.SiteDatabaseId = connectedSiteDatabaseId;
                        dest.SiteUrl = connectedSiteUrl;
                        mapPerformedUser(historyDetails, src, dest);
                    });
                }));
            }

            return list;
        }
        
        /// <summary>
        /// No lookups are needed here. The work runs synchronously and is wrapped in
        /// Task.FromResult so the switch can await it like the other mappers.
        /// </summary>
        private Task<List<TViewModel>> mapUserActivityDetailsToViewModel<TViewModel, TDetailsData>(int tenantId, List<TDetailsData> details, AlertHistoryDetailsDTO historyDetails)
            where TViewModel : AlertHistoryDetailsGridViewModelBase
            where TDetailsData : AlertDetailsDataBase
        {
            List<TViewModel> mappedDetails  = new List<TViewModel>();
            foreach (var detail in details)
            {
                mappedDetails.Add(_mapper.Map<TDetailsData, TViewModel>(detail, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        mapPerformedUser(historyDetails, src, dest);
                    });
                }));
            }

            return Task.FromResult(mappedDetails);
        }

        /// <summary>
        /// The raw PerformedBy is kept unless it matches the history record's username, compared
        /// without regard to case.
        /// </summary>
        private void mapPerformedUser(AlertHistoryDetailsDTO historyDetails, AlertDetailsDataBase detailsDataSrc, AlertHistoryDetailsGridViewModelBase viewModel)
        {
            viewModel.PerformedBy = detailsDataSrc.PerformedBy;
            
            // For example, "ADMIN" in the detail matches "admin" on the record. The row then shows
            // the record's display name if it has one and takes its principal id; other rows keep
            // PerformedById as AutoMapper set it.
            if (string.Equals(detailsDataSrc.PerformedBy, historyDetails.PerformedByUsername, StringComparison.OrdinalIgnoreCase))
            {
                viewModel.PerformedBy = historyDetails.PerformedByDisplayName ?? viewModel.PerformedBy;
                viewModel.PerformedById = historyDetails.PerformedByPrincipalId;
            }
        }
    }
}
