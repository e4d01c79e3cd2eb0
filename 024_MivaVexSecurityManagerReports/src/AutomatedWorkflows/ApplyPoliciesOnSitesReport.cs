/*
 * Lists sites for applying policies and needs Manage permission. BaseSiteOverviewReport loads the
 * sites and the header filter option data. This report narrows the source to active sites by
 * overriding getFilteredSites, and attaches a per-site action set to each row before returning
 * both results.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.AdditionalDataModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.ReportViews;
using MivaVex.SecurityManager.Reports.SiteDetailsReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.AutomatedWorkflows
{
    [ReportDescriptor(
        ReportTypeEnum.RM_AutomatedWorkflows_ApplyPoliciesOnSites,
        name: "Apply Policies on Sites")]
    [ReportSecurity(PointRBSBasePermissionsEnum.Manage)]
    public class ApplyPoliciesOnSitesReport : BaseSiteOverviewReport<ApplyPolicyOnSiteGridViewModel>
    {
        /// <summary>
        /// Takes no dependencies of its own; every one is handed to BaseSiteOverviewReport.
        /// </summary>
        public ApplyPoliciesOnSitesReport(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
             IReportViewService reportViewService,
             IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository,
             IPolicyEnforcementRepository policyEnforcementRepository,
             IMapper mapper) : base(tenantRepository, sitesRepository, reportViewService,
                 permissionsReviewPolicyRepository, policyEnforcementRepository, mapper)
        {

        }

        /// <summary>
        /// Keeps the base result and its additional data, and only changes how the site rows are
        /// shaped.
        /// </summary>
        protected override async Task<(IEnumerable<ApplyPolicyOnSiteGridViewModel>, HeaderFilterOptionsAdditionalData)> loadDataAndAdditionalDataInternal()
        {

            (IEnumerable<ApplyPolicyOnSiteGridViewModel>, HeaderFilterOptionsAdditionalData) result = await base.loadDataAndAdditionalDataInternal();

            var sites = result.Item1;
            var additionalData = result.Item2;

            // The Select runs lazily, so Actions is set on each site when the sequence is
            // enumerated, and again on every later enumeration. The actions are computed for this
            // report's own type.
            sites = sites.Select(site => { site.Actions = ActionsHelper.GetActions(site, ReportTypeEnum.RM_AutomatedWorkflows_ApplyPoliciesOnSites); return site; });

            return (sites, additionalData);
        }

        protected override IEnumerable<SiteInfo> getFilteredSites(IEnumerable<SiteInfo> siteDetails)
        {
            // Sites in any state other than Active are left out of this report.
            return siteDetails.Where(x => x.State == SiteStateEnum.Active);

        }
    }
}
