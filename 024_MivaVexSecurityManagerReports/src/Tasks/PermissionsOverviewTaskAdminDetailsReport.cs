/*
 * Supplies the admin-side access-review details report for one task. getData reads the selected
 * task id from the current filters and asks the task repository for every review entry of that
 * task. getActions builds each row's action list from the row view model and this report's type.
 * Both are overrides of the shared review-details base class, which also receives the four
 * injected services.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Tasks
{
    /// <summary>
    /// Restricted to the Managed base permission and single-row grid selection; the owner report
    /// carries neither setting.
    /// </summary>
    [ReportSecurity(PointRBSBasePermissionsEnum.Managed)]
    [ReportDescriptor(ReportTypeEnum.PermissionsOverviewTaskAdminDetails, "Access Review", "", new ReportTagEnum[] { }, SelectionType = Business.Enums.GridSelectionTypeEnum.Single)]
    public class PermissionsOverviewTaskAdminDetailsReport : PermissionsReviewDetailsReportBase<GovernanceTaskDetailsViewModel>
    {
        public PermissionsOverviewTaskAdminDetailsReport(ITenantRepository tenantRepository, ITaskRepository taskRepository, IPrincipalRepository principalRepository, IMapper mapper)
            : base(tenantRepository, taskRepository, principalRepository, mapper)
        {
        }

        protected override async Task<IEnumerable<PermissionsReviewDetailsEntry>> getData()
        {
            var taskId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TaskFilter).FirstOrDefault();

            return await _taskRepository.GetPermissionsReviewDetails(taskId);
        }

        protected override List<string> getActions(GovernanceTaskDetailsViewModel siteTask) => ActionsHelper.GetActions(siteTask, ReportType);
    }
}
