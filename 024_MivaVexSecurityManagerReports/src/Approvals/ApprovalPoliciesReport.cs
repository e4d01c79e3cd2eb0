/*
 * Loads the Approval Policies report rows for the tenant chosen in the report filters. First it
 * makes sure approvals setup has run for that tenant and the current user, then it queries every
 * approval policy and maps each one to a grid row with its id, name, stage count and row actions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.GetAllApprovalPolicies;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Approvals;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Approvals
{
    [ReportSecurity(PointRBSBasePermissionsEnum.View)]
    [ReportDescriptor(ReportTypeEnum.ApprovalPolicies, "Approval Policies", "", new ReportTagEnum[0])]
    public class ApprovalPoliciesReport : ReportBase<ApprovalPoliciesGridViewModel, IEnumerable<ApprovalPoliciesGridViewModel>>
    {
        private readonly IApprovalsModule _approvalsModule;
        private readonly IApprovalsAndProvisioningInitializer _approvalsAndProvisioningInitializer;

        /// <summary>
        /// The dependencies are stored for use in loadDataInternal, and the report is set to show
        /// in the HTML viewer.
        /// </summary>
        public ApprovalPoliciesReport(
            ITenantRepository tenantRepository,
            IApprovalsModule approvalsModule,
            IApprovalsAndProvisioningInitializer approvalsAndProvisioningInitializer) : base(tenantRepository)
        {
            _approvalsModule = approvalsModule;
            _approvalsAndProvisioningInitializer = approvalsAndProvisioningInitializer;
            ReportSettings.ControlType = ReportControlTypeEnum.HtmlViewer;
        }

        protected override async Task<IEnumerable<ApprovalPoliciesGridViewModel>> loadDataInternal()
        {
            // Only the first tenant id in the filter is used; if the filter holds no value,
            // FirstOrDefault gives 0.
            int filterTenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter, false).FirstOrDefault();

            var currentUser = _securityContext.GetUser(filterTenantId);
            // This is awaited before the query so policies are read only after setup finishes.
            // currentUser.Guid must have a value, or .Value throws.
            await _approvalsAndProvisioningInitializer
                .EnsureInitialization(filterTenantId, currentUser.Id, currentUser.Guid.Value);
            var policies = await _approvalsModule.ExecuteQuery(new GetAllApprovalPoliciesQuery(filterTenantId, false));
            // Select is lazy, so the rows and their actions are built only when the caller
            // enumerates the result.
            return policies.Select(x =>
            {
                return new ApprovalPoliciesGridViewModel
                {
                    DatabaseId = x.PolicyId,
                    Name = x.Name,
                    NumberOfApprovalStages = x.ApprovalStagesCount,
                    Actions = ActionsHelper.GetActions(x, ReportTypeEnum.ApprovalPolicies, null)
                };
            });
        }
    }
}
