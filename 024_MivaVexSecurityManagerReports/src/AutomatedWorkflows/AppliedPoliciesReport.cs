/*
 * Builds one grid of the tenant's applied policies by merging two kinds into one list:
 * permissions-review policies from the review service, and automated-workflow policies from the
 * enforcement repository. The two loaders run at the same time. Each produces view models carrying
 * how many sites the policy is applied to. The merged rows then get their per-row actions and are
 * sorted by name.
 */
using AutoMapper;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Authorization;
using MivaVex.SecurityManager.Base.Enums.PolicyReports;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Models;
using MivaVex.SecurityManager.Base.Policies.Configurations;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.AutomatedWorkflows
{
    [ReportDescriptor(ReportTypeEnum.AppliedPolicies, "Applied Policies", "")]
    [Reports.Utilities.Attributes.ReportSecurity(MivaVex.SecurityManager.Base.Enums.PointRBSBasePermissionsEnum.ServicesToolsProcessReadWrite)]
    public class AppliedPoliciesReport : ReportBase<AppliedPoliciesGridViewModel, IEnumerable<AppliedPoliciesGridViewModel>>
    {
        /// <summary>
        /// Injected services: the repository supplies workflow policies, the review service
        /// supplies review policies and their site links, and the mapper turns both into grid rows.
        /// </summary>
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly IPermissionsReviewPolicyService _permissionsReviewPolicyService;
        private readonly IMapper _mapper;

        public AppliedPoliciesReport(
            ITenantRepository tenantRepository,
            IPolicyEnforcementRepository policyEnforcementRepository,
            IPermissionsReviewPolicyService permissionsReviewPolicyService,
            IMapper mapper) : base(tenantRepository)
        {
            _policyEnforcementRepository = policyEnforcementRepository;
            _permissionsReviewPolicyService = permissionsReviewPolicyService;
            _mapper = mapper;

            // The report is rendered as a data grid.
            ReportSettings.ControlType = MivaVex.SecurityManager.Base.Enums.Reports.ReportControlTypeEnum.Datagrid;
        }

        protected override async Task<IEnumerable<AppliedPoliciesGridViewModel>> loadDataInternal()
        {
            // Only the first tenant value in the filter is used; with no value, FirstOrDefault
            // yields 0.
            var tenantId = _currentFilters.GetFilterValue<int>(Business.Filters.BuiltinFilters.TenantsFilter).FirstOrDefault();

            // Both loaders start before either is awaited, and WhenAll returns their results in
            // argument order. So review policies come before workflow policies in the flattened
            // list.
            var policies = (await Task
                    .WhenAll(getPermissionsReviewPolicies(tenantId), getPolicies(tenantId)))
                .SelectMany(x => x)
                .ToList();

            // ToList above materialises the lazy mapping. Without it, the Actions set here would
            // land on objects that are thrown away and rebuilt when the sequence is enumerated
            // again.
            policies.ForEach(x => x.Actions = Business.Utilities.ActionsHelper.GetActions(x, ReportTypeEnum.AppliedPolicies));

            // OrderBy is a stable sort, so rows with the same name keep the review-before-workflow
            // order.
            return policies.OrderBy(x => x.Name);
        }

        private async Task<IEnumerable<AppliedPoliciesGridViewModel>> getPermissionsReviewPolicies(int tenantId)
        {
            var policies = _permissionsReviewPolicyService.GetPermissionsReviewPolicies(tenantId);
            var sites = _permissionsReviewPolicyService.GetPermissionsReviewSitesAndPolicies(tenantId);
            // Awaiting both tasks here means the later Result reads return at once instead of
            // blocking.
            await Task.WhenAll(policies, sites);

            // Counts linked sites per policy id. For example, sites with PolicyId 5, 5, null and 7
            // give {5: 2, 7: 1}.
            var siteCount = new Dictionary<int, int>();
            foreach (var site in sites.Result)
            {
                // Sites with no policy attached are skipped and count toward nothing.
                if (!site.PolicyId.HasValue)
                {
                    continue;
                }

                siteCount[site.PolicyId.Value] =
                    siteCount.TryGetValue(site.PolicyId.Value, out int count) ? count + 1 : 1;
            }

            return policies.Result.Select(policy =>
                _mapper.Map<PermissionsReviewPoliciesDTO, AppliedPermissionsReviewPolicyGridViewModel>(policy, opt =>
                    opt.AfterMap((src, dest) =>
                    {
                        // A policy with no linked site gets 0 instead of a missing key error.
                        dest.AppliedToCount = siteCount.TryGetValue(src.Id, out var count) ? count : 0;
                    })));
        }

        private async Task<IEnumerable<AppliedPoliciesGridViewModel>> getPolicies(int tenantId)
        {
            var policies = await _policyEnforcementRepository
                .GetAllTenantPolicies(tenantId, MivaVex.SecurityManager.Base.Enums.Policies.PolicyTypeEnum.AutomatedWorkflowPolicy);

            return policies.Select(policy =>
            {
                // Each policy's type-specific JSON is parsed only to read how many site ids it is
                // applied to.
                var model = JsonConvert.DeserializeObject<BasePolicyInfoModel>(policy.TypeSpecificProperties);
                // The mapper receives a tuple of the stored policy and its applied-site count.
                return _mapper.Map<AppliedAutomatedWorkflowPolicyGridViewModel>((policy, model.AppliedSiteIds.Length));
            });
        }
    }
}
