/*
 * Builds the counters for the lifecycle dashboard's static grid for one tenant. It fetches
 * inactive sites, Teams and groups that the current user may see, maps them to grid rows with the
 * inactive-days threshold stamped on each, and keeps rows that are inactive and not still inside a
 * keep-until period. Those rows are tallied in total and by type. Governance task records are then
 * grouped and passed to LifecycleManagementRequiresAttentionResult, whose count becomes the number
 * needing admin action.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Extensions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.LifecycleManagement.Governance
{
    using MivaVex.SecurityManager.Base.Enums;
    using MivaVex.SecurityManager.Base.Enums.Reports;
    using MivaVex.SecurityManager.Business.Enums;
    using System;

    [ReportSecurity(PointRBSBasePermissionsEnum.ViewLifecycleManagementDashboard)]
    [ReportDescriptor(ReportTypeEnum.LifecycleManagementDashboard, "Lifecycle Management Dashboard")]
    public class LifecycleManagementDashboardStaticReport : ReportBase<LifecycleManagementDashboardStaticDTO, LifecycleManagementDashboardStaticDTO>
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly ITaskRepository _taskRepository;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IMapper _mapper;

        public LifecycleManagementDashboardStaticReport(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            ITaskRepository taskRepository,
            IGlobalOptionsService globalOptionsService,
            IMapper mapper) : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _taskRepository = taskRepository;
            _globalOptionsService = globalOptionsService;
            _mapper = mapper;

            ReportSettings.ControlType = ReportControlTypeEnum.StaticGrid;
        }

        protected override async Task<LifecycleManagementDashboardStaticDTO> loadDataInternal()
        {
            // The tenants filter can hold several values, but only the first is used; an empty
            // filter gives 0.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            // Only these three types are requested, and in the tally below any row that is neither
            // a team nor a group counts as a site.
            var reportTargets = new List<int>
            {
                (int)SiteTypeEnum.Site,
                (int)SiteTypeEnum.Team,
                (int)SiteTypeEnum.Group
            };
            var sitePermissions = _securityContext.GetSitePermissions(tenantId);
            var groupPermissions = _securityContext.GetGroupPermissions(tenantId);

            var inactiveContents = await _sitesRepository.GetInactiveContentAsync(tenantId, sitePermissions, groupPermissions, reportTargets, _cancellationToken);

            // Mapping applies mappingOptions, which sets UnusedDays on every source item first.
            // The Where is lazy, so Count() and the foreach below each run the filter again over
            // the mapped rows.
            var inactiveResources = _mapper.Map<IEnumerable<InactiveContentDto>, IEnumerable<InactiveContentReportGridViewModel>>(inactiveContents, mappingOptions)
            .Where(u => !u.IsActive && !isInKeepUntilPeriod(u));

            var data = new LifecycleManagementDashboardStaticDTO { TotalInactiveResources = inactiveResources.Count() };

            foreach (var row in inactiveResources)
            {
                if (row.SiteType.IsTeam())
                {
                    // Each counter starts null, so a type with no rows stays null rather than 0.
                    // The first matching row sets it to 1 and later rows add one.
                    data.InactiveTeams = (data.InactiveTeams == null) ? 1 : data.InactiveTeams + 1;
                }
                else if (row.SiteType.IsGroup())
                {
                    data.InactiveGroups = (data.InactiveGroups == null) ? 1 : data.InactiveGroups + 1;
                }
                else
                {
                    data.InactiveSites = (data.InactiveSites == null) ? 1 : data.InactiveSites + 1;
                }
            }

            // Rows are grouped by resource and request date, so several rows for one request fall
            // into a single group before LifecycleManagementRequiresAttentionResult produces the
            // count.
            var contents = await _taskRepository.GetInactiveContentGovernanceInfos(tenantId);
            var requireAdminAction = new LifecycleManagementRequiresAttentionResult(contents.GroupBy(r => new { r.DatabaseId, r.RequestDate }));

            data.RequireAdminAction = requireAdminAction.Count;

            return data;
        }

        /// <summary>
        /// A row is held back only when it has a KeepUntilDate and today passes the IsBeforeDate
        /// check against it. With no date, the row is never held back here.
        /// </summary>
        private bool isInKeepUntilPeriod(InactiveContentReportGridViewModel row)
        {
            if (row.KeepUntilDate.HasValue)
            {
                return DateTime.Today.IsBeforeDate(row.KeepUntilDate.Value);
            }

            return false;
        }

        /// <summary>
        /// Reads the inactive-days option synchronously whenever AutoMapper applies these options.
        /// BeforeMap then writes it into each source DTO before mapping, so every row is judged
        /// against the same threshold; the source objects are changed in place.
        /// </summary>
        private void mappingOptions(IMappingOperationOptions<IEnumerable<InactiveContentDto>, IEnumerable<InactiveContentReportGridViewModel>> opts)
        {
            var unusedDays = _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays).GetAwaiter().GetResult();

            opts.BeforeMap((src, dest) =>
            {
                src.ForEach(s => { s.UnusedDays = unusedDays; });
            });
        }
    }
}
