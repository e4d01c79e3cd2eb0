/*
 * Builds the All Groups report for one tenant. Overview data for unified groups is loaded within
 * the current user's group permissions and mapped to grid rows. Each row then gets its standard
 * actions, extra actions matched by connected site, and private and standard channel counts from a
 * lookup keyed by group id. The report view service then filters and sorts the rows. Column
 * definitions pass through the same service with the same filters and report type, so the columns
 * match the filtered data.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.ReportViews;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.GroupOverview, "All Groups", "$Resources:Business,Reports.ReportDescription.GroupsReportsGroupsOverviewReport")]
    public class GroupsOverviewReport : ReportBase<GroupOverviewGridViewModel, IEnumerable<GroupOverviewGridViewModel>>
    {
        #region Private Properties

        private readonly IMapper _mapper;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly IReportViewService _reportViewService;

        #endregion

        public GroupsOverviewReport(ITenantRepository tenantRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IReportViewService reportViewService, IMapper mapper) : base(tenantRepository)
        {
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _reportViewService = reportViewService;
            _mapper = mapper;

            registerFilter(BuiltinFilters.TenantsFilter);
            ReportSettings.ControlType = ReportControlTypeEnum.View;
        }

        protected override async Task<IEnumerable<GroupOverviewGridViewModel>> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            // The current user's permissions for this tenant are passed to the repository, which
            // limits which groups are returned.
            var currentUserPermissions = _securityContext.GetGroupPermissions(tenantId);
            // ToList makes the result a list, because it is read twice: once to build row actions
            // and once for mapping.
            var groupsOverviewData = (await _unifiedGroupsRepository.GetUnifiedGroupsOverviewData(tenantId, currentUserPermissions, _cancellationToken)).ToList();

            // The channel count lookup is fetched without a tenant id and is matched to rows by
            // DatabaseId below.
            var teamChannelCountLookup = await _unifiedGroupsRepository.GetTeamChannelCountLookup(_cancellationToken);

            var actionHelper = new PermissionsReviewActionHelper(_securityContext);
            // Row actions are built once for all groups and then looked up per row by connected
            // site id, instead of being queried for each row.
            var groupNameColumnActions = actionHelper.GetRowActions(tenantId, groupsOverviewData);
            var groupViewModels = _mapper.Map<IEnumerable<GroupOverviewGridViewModel>>(groupsOverviewData,
                opt => opt.AfterMap((src, dest) =>
                {

                    ((List<GroupOverviewGridViewModel>)dest).ForEach(group =>
                    {
                        group.Actions = ActionsHelper.GetActions(group, ReportType);
                        // The site-based actions are appended after the standard actions, which
                        // relies on GetActions returning a non-null list.
                        group.Actions.AddRange(groupNameColumnActions.GetActionsBySiteId(group.ConnectedSiteDatabaseId));
                        // Groups with no entry in the lookup keep whatever channel counts the
                        // mapper gave them.
                        if (teamChannelCountLookup.TryGetValue(group.DatabaseId, out var teamChannelValues))
                        {
                            group.PrivateChannels = teamChannelValues.PrivateChannels;
                            group.StandardChannels = teamChannelValues.StandardChannels;
                        }
                    });
                }));

            // Filtering and sorting are left to the view service, so no ordering is applied here.
            return _reportViewService.FilterAndSortData(groupViewModels, _currentFilters, ReportType);
        }

        protected override List<ColumnDefinition> generateReportColumnDefinitions(System.Type dataType = null)
        {
            // The base builds the default columns from the data type, and the view service then
            // adjusts them for the current filters and report type.
            return _reportViewService.GetViewColumnDefinitions(base.generateReportColumnDefinitions(dataType), _currentFilters, ReportType);
        }
    }
}
