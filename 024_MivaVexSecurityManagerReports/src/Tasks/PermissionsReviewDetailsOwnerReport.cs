/*
 * Supplies the owner-side access-review details report, with the same base class and action
 * building as the admin report, but getData narrows the selected task's review entries to the
 * current user.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Users;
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
    [ReportDescriptor(ReportTypeEnum.PermissionsReviewDetailsOwner, "Access Review", "", new ReportTagEnum[] { })]
    public class PermissionsReviewDetailsOwnerReport : PermissionsReviewDetailsReportBase<PermissionsReviewTaskDetailsViewModel>
    {
        public PermissionsReviewDetailsOwnerReport(ITenantRepository tenantRepository, ITaskRepository taskRepository, IPrincipalRepository principalRepository, IMapper mapper)
            : base(tenantRepository, taskRepository, principalRepository, mapper)
        {
        }

        protected override async Task<IEnumerable<PermissionsReviewDetailsEntry>> getData()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // The user is resolved per tenant, so the first tenant in the filter decides whose
            // entries are returned; with no tenant selected, the id passed is 0.
            UserDto user = _securityContext.GetUser(tenantId);

            var taskId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TaskFilter).FirstOrDefault();

            // Passing user.Id is what limits the rows to the caller, unlike the admin report,
            // which requests all entries for the task.
            return await _taskRepository.GetPermissionsReviewTaskDetails(taskId, user.Id);
        }

        protected override List<string> getActions(PermissionsReviewTaskDetailsViewModel siteTask) => ActionsHelper.GetActions(siteTask, ReportType);
    }
}
