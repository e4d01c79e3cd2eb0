/*
 * Builds the grid of sites a user may see for one tenant, with each site's attached policies and
 * the list of policy names offered as a header filter. A load resolves the tenant from the
 * filters, fetches the sites allowed by the user's site permissions, and passes them through an
 * overridable hook. It then maps each site to the row type, attaching policies merged from
 * permissions-review and enforcement sources. Rows go to the view service for filtering and
 * sorting. The tenant, permissions and site list are kept in protected fields, so subclasses can
 * read them once a load has set them.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.AdditionalDataModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.ReportViews;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.SiteDetailsReports
{
    /// <summary>
    /// Column definitions and row filtering are shaped by the view service from the current filters
    /// and report type.
    /// </summary>
    public abstract class BaseSiteOverviewReport<TViewModel> : ReportBase<TViewModel, IEnumerable<TViewModel>, HeaderFilterOptionsAdditionalData> where TViewModel : SiteOverviewGridViewModel
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly IReportViewService _reportViewService;
        private readonly IPermissionsReviewPolicyRepository _permissionsReviewPolicyRepository;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly IMapper _mapper;

        /// <summary>
        /// Set at the start of each load; zero when no tenant filter value is present.
        /// </summary>
        protected int _tenantId;
        protected PointUserSitePermissions _currentUserSitePermissions;
        /// <summary>
        /// Holds the sites after the getFilteredSites hook, not the raw repository result.
        /// </summary>
        protected IEnumerable<SiteInfo> _siteDetails;

        protected BaseSiteOverviewReport(ITenantRepository tenantRepository, ISitesRepository sitesRepository, IReportViewService reportViewService,
            IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository, IPolicyEnforcementRepository policyEnforcementRepository,
            IMapper mapper) : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _mapper = mapper;
            _reportViewService = reportViewService;
            _permissionsReviewPolicyRepository = permissionsReviewPolicyRepository;
            _policyEnforcementRepository = policyEnforcementRepository;
            // Fixes the report to render as a grid for every subclass.
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected async override Task<(IEnumerable<TViewModel>, HeaderFilterOptionsAdditionalData)> loadDataAndAdditionalDataInternal()
        {
            // FirstOrDefault takes only the first selected tenant and yields 0 if none is
            // selected.
            _tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            _currentUserSitePermissions = _securityContext.GetSitePermissions(_tenantId);

            // The permissions are passed to the repository so the site list is limited to what the
            // current user may see.
            var sites = await _sitesRepository.GetAllSiteInfosAsync(_tenantId, _currentUserSitePermissions, _cancellationToken);
            _siteDetails = getFilteredSites(sites);
            var (policyNames, policyAssignments) = await getSitePolicies(_tenantId);
            // AfterMap runs after AutoMapper fills the row, so a site without assignments gets an
            // empty list rather than keeping whatever the mapping produced.
            var mappedSites = _siteDetails.Select(x => _mapper.Map<SiteInfo, TViewModel>(x, opts => opts.AfterMap((a, dest) =>
            {
                if (policyAssignments.TryGetValue(dest.DatabaseId, out var item))
                {
                    dest.PolicyInfo = item;
                    return;
                }
                dest.PolicyInfo = new List<PolicyInfo>();
            })));
            // Rows are pre-sorted by name before the view service applies the user's filters and
            // sorting.
            var orderedSiteList = _reportViewService.FilterAndSortData(mappedSites.OrderBy(site => site.Name), _currentFilters, ReportType);

            var additionalData = new HeaderFilterOptionsAdditionalData
            {
                HeaderFilterOptions = new Dictionary<string, IEnumerable<string>>
                {
                    ["PoliciesApplied"] = policyNames.OrderBy(x => x)
                }
            };
            return (orderedSiteList, additionalData);
        }

        /// <summary>
        /// Merges two policy sources into one per-site list keyed by site database id. For example,
        /// site 7 with permissions-review policy 3 and enforcement policy 5 ends up with a two-item
        /// list, the review policy first.
        /// </summary>
        private async Task<(IEnumerable<string>, Dictionary<int, List<PolicyInfo>>)> getSitePolicies(int tenantId)
        {
            var sitesAndPrPolicies = (await _permissionsReviewPolicyRepository.GetPermissionsReviewSitesAndPolicies(tenantId)).ToList();
            var governanceAppliedPolicies = (await _policyEnforcementRepository.GetAllPolicies(tenantId, false)).ToList();
            var assignments = new Dictionary<int, List<PolicyInfo>>();

            sitesAndPrPolicies.ForEach(site =>
            {
                // Rows without a PolicyId are sites with no review policy and add nothing, so such
                // a site gets a key only if an enforcement policy lists it.
                if (site.PolicyId.HasValue)
                {
                    // A key is created on first use so later policies for the same site append to
                    // one list; repeated rows add repeated entries.
                    if (!assignments.ContainsKey(site.DatabaseId))
                    {
                        assignments.Add(site.DatabaseId, new List<PolicyInfo>());
                    }
                    assignments[site.DatabaseId].Add(new PolicyInfo
                    {
                        Id = site.PolicyId.GetValueOrDefault(),
                        Name = site.PolicyName,
                        IsEnabled = site.PolicyIsEnabled,
                        Type = PolicyTypeEnum.PermissionsReview
                    });
                }
            });
            governanceAppliedPolicies.ForEach(policy =>
            {
                // An enforcement policy is added once for every site id it lists; a policy with no
                // site ids contributes no assignment.
                policy.SiteIds.ForEach(siteId =>
                {
                    if (!assignments.ContainsKey(siteId))
                    {
                        assignments.Add(siteId, new List<PolicyInfo>());
                    }
                    assignments[siteId].Add(new PolicyInfo
                    {
                        Id = policy.Id,
                        Name = policy.Name,
                        IsEnabled = policy.IsEnabled,
                        Type = policy.Type
                    });
                });
            });
            return (getPolicyNames(governanceAppliedPolicies, sitesAndPrPolicies), assignments);
        }

        /// <summary>
        /// The HashSet keeps each name once, so a review policy and an enforcement policy with the
        /// same name appear as a single filter option.
        /// </summary>
        private IEnumerable<string> getPolicyNames(IEnumerable<PolicyInfo> policyInfos, IEnumerable<PermissionReviewSitePolicyDTO> prPolicies)
        {
            var allPolicies = new HashSet<string>();

            foreach (var policy in policyInfos)
            {
                // Enforcement policies assigned to no site are left out so the filter offers only
                // names that can match a row.
                if (policy.SiteIds.Count > 0)
                {
                    allPolicies.Add(policy.Name);
                }
            }
            foreach (var prPolicy in prPolicies)
            {
                // For a string, default is null, so only rows that carry a policy name are
                // counted.
                if (prPolicy.PolicyName != default)
                {
                    allPolicies.Add(prPolicy.PolicyName);
                }
            }
            return allPolicies.OrderBy(x => x);
        }
        protected override List<ColumnDefinition> generateReportColumnDefinitions(System.Type dataType = default)
        {
            // The base definitions for the row type are adjusted by the view service for the
            // current filters and report type.
            return _reportViewService.GetViewColumnDefinitions(base.generateReportColumnDefinitions(dataType), _currentFilters, ReportType);
        }

        /// <summary>
        /// Subclasses override this hook to narrow the site list before mapping; the base returns
        /// it unchanged.
        /// </summary>
        protected virtual IEnumerable<SiteInfo> getFilteredSites(IEnumerable<SiteInfo> siteDetails)
        {
            return siteDetails;
        }
    }
}
