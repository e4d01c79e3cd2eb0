/*
 * Builds the all-sites analytics grid for a single tenant. It reads the tenant from the current
 * filters, gets the caller's site permissions for that tenant, asks the analytics repository for
 * data ending today, and maps the rows into grid view models.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Reports.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Analytics
{
    [ReportDescriptor(ReportTypeEnum.SitesAnalytics, "All Sites Analytics", "$Resources:Business,Reports.ReportDescription.AllSitesAnalyticsReport")]
    public class AllSitesAnalyticsReport : ReportBase<AllSitesAnalyticsGridViewModel, IEnumerable<AllSitesAnalyticsGridViewModel>>
    {
        private readonly IAnalyticsRepository _analyticsRepository;
        private readonly IMapper _mapper;

        public AllSitesAnalyticsReport(ITenantRepository tenantRepository, IAnalyticsRepository analyticsRepository, IMapper mapper)
            : base(tenantRepository)
        {
            _analyticsRepository = analyticsRepository;
            _mapper = mapper;
            // Uses the Straightforward control type, as the audit overview report also does.
            ReportSettings.ControlType = ReportControlTypeEnum.Straightforward;
        }

        protected override async Task<IEnumerable<AllSitesAnalyticsGridViewModel>> loadDataInternal()
        {
            // FirstOrDefault gives 0 when the tenants filter holds no value, so the lookups below
            // then run with tenant id 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter)
                .FirstOrDefault();

            var permissions = _securityContext.GetSitePermissions(tenantId);
            // Today's date is written as eight digits (year, month, day) and parsed to an int, so
            // later days compare as larger numbers.
            var endDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
            var data = await _analyticsRepository.GetAllSitesAnalytics(tenantId, endDate, permissions, _cancellationToken);
            // AutoMapper turns the repository rows into the grid view model sequence returned to
            // the base report.
            return _mapper.Map<IEnumerable<AllSitesAnalyticsGridViewModel>>(data);
        }

    }
}
