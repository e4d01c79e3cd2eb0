/*
 * Loads the access review policies of one tenant and returns them as grid rows, each carrying the
 * row actions for this report type. The tenant comes from the tenants filter held by the base
 * report. The repository supplies policy DTOs, and AutoMapper turns them into grid view models
 * before an after-map step fills in the actions.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Localization;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks.Policies;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Tasks.Policies
{
    [ReportDescriptor(ReportTypeEnum.PermissionsReviewPoliciesOverviewReport, "Access Review Policies")]
    [ReportSecurity(PointRBSBasePermissionsEnum.Basic)]
    public class PermissionsReviewPoliciesOverviewReport : ReportBase<PermissionsReviewPoliciesOverviewGridViewModel, IEnumerable<PermissionsReviewPoliciesOverviewGridViewModel>>
    {
        private readonly IPermissionsReviewPolicyRepository _permissionsReviewPolicyRepository;

        private readonly IMapper _mapper;

        public PermissionsReviewPoliciesOverviewReport(ITenantRepository tenantRepository,
            IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository, IMapper mapper) : base(tenantRepository)
        {
            _permissionsReviewPolicyRepository = permissionsReviewPolicyRepository;
            _mapper = mapper;
            // Marks this report's output as a grid, which matches the collection of grid rows that
            // loadDataInternal returns.
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<PermissionsReviewPoliciesOverviewGridViewModel>> loadDataInternal()
        {
            // Only the first selected tenant is used; when the filter holds no value,
            // FirstOrDefault yields 0 and that is passed on as the tenant id.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            var policies = await _permissionsReviewPolicyRepository.GetPermissionsReviewPolicies(tenantId);

            // Actions are assigned in AfterMap, once the whole collection has been mapped, so one
            // pass over the mapped rows gives each row its actions.
            return _mapper.Map<IEnumerable<PermissionsReviewPoliciesDTO>, IEnumerable<PermissionsReviewPoliciesOverviewGridViewModel>>(policies, opt => opt.AfterMap((src, dest) =>
            {
                foreach (var policy in dest)
                {
                    policy.Actions = ActionsHelper.GetActions(policy, ReportTypeEnum.PermissionsReviewPoliciesOverviewReport);
                }
            }));
        }
    }
}
