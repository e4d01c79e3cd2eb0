/*
 * Builds the one-level tree of children under a SharePoint object for the site content report.
 * loadDataInternal reads the object id from the SharePoint objects filter and passes it to
 * loadSpObjectChildren. That method resolves the object's site to learn its site type, asks the
 * repository for the children, and maps each node to a tree view model tagged with that type and
 * with row actions. The result is a root model whose only content is the Children list.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.SiteDetailsReports
{

    [ReportDescriptor(ReportTypeEnum.SiteContentDetails, "Content")]
    public class SiteContentReport : ReportBase<SiteContentTreeViewModel, SiteContentTreeViewModel>
    {
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IMapper _mapper;

        public SiteContentReport(ITenantRepository tenantRepository, IMapper mapper, ISharePointObjectsRepository sharePointObjectsRepository, ISitesRepository sitesRepository) : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _mapper = mapper;
            _sharePointObjectsRepository = sharePointObjectsRepository;

            ReportSettings.ControlType = ReportControlTypeEnum.Tree;
        }

        protected override Task<SiteContentTreeViewModel> loadDataInternal()
        {
            // FirstOrDefault yields 0 when the filter carries no value, and that 0 is passed on as
            // the parent id.
            int spObjectId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();
            return loadSpObjectChildren(spObjectId);
        }

        private async Task<SiteContentTreeViewModel> loadSpObjectChildren(int spObjectDatabaseId)
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // This reads the same filter as the parent id, so the object looked up here is the
            // parent itself; its SiteId is what links it to a site.
            var connectedSiteId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();

            var spObject = (await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(new[] { connectedSiteId }, _cancellationToken)).FirstOrDefault();
            IEnumerable<SiteInfoBase> sites = spObject != null
                ? await _sitesRepository.GetBasicSiteInfosAsync(tenantId, _cancellationToken, new List<int> { spObject.SiteId })
                : new List<SiteInfoBase>();
            // Falls back to SharePoint when the object was not found or no returned site matches
            // its SiteId.
            var siteType = sites.FirstOrDefault(s => s.DatabaseId == spObject?.SiteId)?.SiteType ?? SiteTypeEnum.SharePoint;

            var children = _sharePointObjectsRepository
                .GetSpObjectChildren(spObjectDatabaseId,
                    (spoNode) => _mapper.Map<SpObjectNodeExtended, SiteContentTreeViewModel>(spoNode, opt => opt.AfterMap((src, dest) =>
                    {
                        // SiteType is set before GetActions receives the same model, so the helper
                        // sees the resolved type rather than the mapped default.
                        dest.SiteType = siteType;
                        dest.Actions = ActionsHelper.GetActions(dest, ReportType);
                    })), _cancellationToken);
            // The root model is only a container: the mapped children are cast to TreeListData and
            // become its Children list.
            var model = new SiteContentTreeViewModel()
            {
                Children = children.Cast<TreeListData>().ToList()
            };
            return model;
        }
    }
}
