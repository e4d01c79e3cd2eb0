/*
 * Extends the shared site overview grid by attaching permissions review actions to each row. The
 * base class produces the rows and the header filter options. This override then builds the action
 * set for the current tenant and site details once, and looks up each row's actions by its
 * database id.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Models;
using MivaVex.SecurityManager.Business.Models.AdditionalDataModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Reports.ReportViews;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.SiteDetailsReports
{
    [ReportDescriptor(ReportTypeEnum.SitesOverview, "All Sites", "", new[] { ReportTagEnum.Sites }, ColumnPickerVisible = true, IsReportGridGroupable = false, IsTrendingReport = true)]
    public class SiteOverviewReport 
        : BaseSiteOverviewReport<SiteOverviewGridViewModel>
    {
        private PermissionsReviewActionsResult _permissionsReviewActions;
        public SiteOverviewReport(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            IReportViewService reportViewService,
            IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository,
            IPolicyEnforcementRepository policyEnforcementRepository,
            IMapper mapper)
            : base(tenantRepository, sitesRepository, reportViewService, permissionsReviewPolicyRepository, policyEnforcementRepository, mapper)
        {
        }
        protected override async Task<(IEnumerable<SiteOverviewGridViewModel>, HeaderFilterOptionsAdditionalData)>
            loadDataAndAdditionalDataInternal()
        {
            var (items, headers) = await base.loadDataAndAdditionalDataInternal();

            PermissionsReviewActionHelper pr = new PermissionsReviewActionHelper(_securityContext);
            // The actions are computed once per load and kept in a field, because the projection
            // below reads them for every row.
            _permissionsReviewActions = pr.GetRowActions(_tenantId, _siteDetails);

            // Select is deferred: the lambda mutates each row only when the caller enumerates
            // items, runs again on every enumeration, and reads the field as it stands at that
            // moment.
            items = items.Select(site =>
            {
                site.Actions = _permissionsReviewActions.GetActionsBySiteId(site.DatabaseId).ToList();
                return site;
            });

            return (items, headers);
        }
    }
}
