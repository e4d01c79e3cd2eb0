/*
 * Reuses the permissions-review action overview pipeline as a groupable summary report with its
 * own view-model type. It differs from the plain overview only in where the review id comes from:
 * this report reads the task filter instead of the permissions-review filter. Tenant and
 * site-collection values, the per-detail row mapping, the newest-first ordering and the no-data
 * state all come from the shared base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Actions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Actions;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ActionReports
{
    [ReportSecurity(PointRBSBasePermissionsEnum.ViewActionsReports)]
    [ReportDescriptor(ReportTypeEnum.PermissionsReviewGovernanceActionOverview, "Access Review - Summary", "",
        SelectionType = GridSelectionTypeEnum.None, IsReportGridGroupable = true)]
    public class PermissionsReviewGovernanceActionOverviewReport : PermissionsReviewActionOverviewReportBase<PermissionsReviewGovernanceActionOverviewViewModel>
    {
        public PermissionsReviewGovernanceActionOverviewReport(ITenantRepository tenantRepository, IActionLogsService actionLogsService, IMapper mapper) : base(tenantRepository, actionLogsService, mapper)
        {
        }

        protected override Task<IEnumerable<PermissionsReviewGovernanceActionOverviewViewModel>> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // The review id is the first selected task; with no task selected it is 0.
            var permissionsReviewId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TaskFilter).FirstOrDefault();
            var siteIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).ToList();
            return loadData(tenantId, permissionsReviewId, siteIds);
        }
    }
}
