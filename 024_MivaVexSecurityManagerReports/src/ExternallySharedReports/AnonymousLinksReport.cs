/*
 * Builds the anonymous access links report: the tenant and the selected SharePoint objects are
 * read from the current filters, the repository returns the anonymous links found under those
 * objects, and AutoMapper turns them into tree rows. After mapping, each row gets an audit type
 * and its row actions, and the rows are ordered so that sites come after the other object types.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ExternallySharedReports
{
    [ReportDescriptor(ReportTypeEnum.AnonymousAccessLinks, "Anonymous Access Links", "$Resources:Business,Reports.ReportDescription.ReportsReportsAnonymousAccessLinksGDPRDescription")]
    public class AnonymousLinksReport : ReportBase<SharingLinksTreeViewModel, IEnumerable<SharingLinksTreeViewModel>>
    {
        private readonly IReportRepository _reportRepository;
        private readonly IMapper _mapper;

        public AnonymousLinksReport(ITenantRepository tenantRepository,
            IReportRepository reportRepository,
            IMapper mapper) : base(tenantRepository)
        {
            _reportRepository = reportRepository;
            _mapper = mapper;

            ReportSettings.ControlType = ReportControlTypeEnum.View;
        }

        protected override async Task<IEnumerable<SharingLinksTreeViewModel>> loadDataInternal()
        {
            // FirstOrDefault gives 0 when no tenant value is set, and that 0 is passed to the
            // repository as it is.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var selectedObjectIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).ToList();

            var linksForSite = await _reportRepository.GetAnonymousAccessLinksForDescendants(tenantId, selectedObjectIds, _cancellationToken);
            // AfterMap runs on the mapped destination, and the cast assumes that destination is a
            // List; any other collection type would throw InvalidCastException.
            var anonymousAccessLinks = _mapper.Map<IEnumerable<SharingLinksTreeViewModel>>(linksForSite, opt => opt.AfterMap((src, dest) => {
                ((List<SharingLinksTreeViewModel>)dest).ForEach(link =>
                {
                    // Every row is marked as an anonymous access link audit entry.
                    link.AuditInfoType = AuditInfoEnum.AnonymousAccessLinks;

                    // Actions are built from the finished row and this report's type, so they are
                    // computed after the row's other fields are set.
                    link.Actions = ActionsHelper.GetActions(link, ReportType);
                });
            }));

            // The sort key is 100 for sites and the enum value for every other type, so a type
            // with value 2 sorts before a site. Rows with the same key are ordered by name, then
            // by creation time.
            return anonymousAccessLinks.OrderBy(x => x.SharePointObjectType == SharePointObjectTypeEnum.Site ? 100 : (int)x.SharePointObjectType)
                .ThenBy(x => x.Name)
                .ThenBy(x => x.CreatedOn);
        }
    }
}
