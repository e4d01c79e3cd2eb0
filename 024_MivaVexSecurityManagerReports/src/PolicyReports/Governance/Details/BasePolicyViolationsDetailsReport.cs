/*
 * Shared loader for the active and history policy-violation grids, which differ only in IsHistory.
 * Loading reads tenant, policy type and date range filters and fetches violations in that range.
 * It keeps either unresolved or resolved ones, newest first. Resolvers for all kept violations are
 * then fetched in one call and attached as reviewers during mapping. The policy type read during
 * loading is remembered, so the column definitions built afterwards can hide the URL column for
 * guest expiration policies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;

namespace MivaVex.SecurityManager.Reports.PolicyReports.Governance.Details
{
    public abstract class BasePolicyViolationsDetailsReport<T> : ReportBase<T, IEnumerable<T>> where T : PolicyViolationDetailsGridViewModel
    {
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly IMapper _mapper;
        /// <summary>
        /// Written by loadDataInternal and read by generateReportColumnDefinitions. Before any load
        /// it holds the enum's default value.
        /// </summary>
        private PolicyTypeEnum _policyType;

        protected BasePolicyViolationsDetailsReport(ITenantRepository tenantRepository,
            IPolicyEnforcementRepository policyEnforcementRepository, IMapper mapper) : base(tenantRepository)
        {
            _policyEnforcementRepository = policyEnforcementRepository;
            _mapper = mapper;

            ReportSettings.ControlType = MivaVex.SecurityManager.Base.Enums.Reports.ReportControlTypeEnum.Datagrid;

            // The date and policy type filters are registered here; the tenant filter is read
            // without being registered in this class.
            registerFilter(BuiltinFilters.DateFilter);
            registerFilter(BuiltinFilters.PolicyTypeFilter);
        }

        /// <summary>
        /// Chooses which violations are kept: true keeps those whose Status is not the enum
        /// default, false keeps only those at the default.
        /// </summary>
        public abstract bool IsHistory { get; }

        protected override async Task<IEnumerable<T>> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // Stored in the field, not a local, so the column definitions can use it later.
            _policyType = _currentFilters.GetFilterValue<PolicyTypeEnum>(BuiltinFilters.PolicyTypeFilter)
                .FirstOrDefault();
            var dateFilters = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.DateFilter)?.FirstOrDefault();
            // Without a date range, the report returns an empty list and makes no repository
            // calls.
            if (dateFilters == null) return new List<T>();

            var policyViolations = (await _policyEnforcementRepository.GetAllPolicyViolationResourceInfo(tenantId,
                    _policyType, dateFilters.From, dateFilters.To))
                .Where(p => IsHistory ? p.Status != default : p.Status == default)
                .OrderByDescending(p => p.RequestedDate);

            // The ids follow the newest-first order, and resolvers for all of them are fetched in
            // a single call.
            var ids = policyViolations.Select(x => x.PolicyViolationId).ToList();
            var resolvers = await _policyEnforcementRepository.GetPolicyViolationsTasksResolvers(ids, true);
            // A lookup groups several resolvers under one violation id.
            var policyViolationsResolvers = resolvers.ToLookup(x => x.PolicyViolationId, x => x);

            return _mapper.Map<IEnumerable<MivaVex.SecurityManager.Base.Policies.PolicyViolationResourceInfo>, IEnumerable<T>>(
                policyViolations, opt => opt.AfterMap((src, dest) =>
                {
                    foreach (var policy in dest)
                    {
                        // Violations without resolvers get an empty list, so Reviewers is never
                        // left null.
                        if (policyViolationsResolvers.Contains(policy.PolicyViolationId))
                        {
                            policy.Reviewers =
                                policyViolationsResolvers[policy.PolicyViolationId].Select(x =>
                                        new UserBasicViewModel
                                        {
                                            Name = x.DisplayName, DatabaseId = x.PrincipalId,
                                            SignInEnabled = x.IsAccountEnabled, IsDeleted = x.IsDeleted
                                        })
                                    .Cast<MivaVex.SecurityManager.Base.BaseModels.BaseGridModels.BaseUserViewModel>().ToList();
                        }
                        else
                        {
                            policy.Reviewers = new List<MivaVex.SecurityManager.Base.BaseModels.BaseGridModels.BaseUserViewModel>();
                        }

                        // Actions are computed after Reviewers is filled, and use the concrete
                        // report's ReportType.
                        policy.Actions = ActionsHelper.GetActions(policy, ReportType);
                    }
                }));
        }

        /// <summary>
        /// Hides the URL column for guest user expiration policies, based on the policy type from
        /// the last load.
        /// </summary>
        protected override List<MivaVex.SecurityManager.Base.Reports.ColumnDefinition> generateReportColumnDefinitions(
            System.Type dataType = null)
        {
            var columns = base.generateReportColumnDefinitions(dataType);

            if (_policyType != PolicyTypeEnum.ExternalUserExpirationPolicy)
            {
                return columns;
            }

            // The Select changes the existing column objects in place and returns them.
            return columns.Select(bd =>
                {
                    // The match is exact and case-sensitive; the column stays in the list but is
                    // hidden until the user shows it.
                    if (bd.HeaderText.Equals("URL"))
                    {
                        bd.IsVisibleByDefault = false;
                    }

                    return bd;
                })
                .ToList();
        }
    }
}
