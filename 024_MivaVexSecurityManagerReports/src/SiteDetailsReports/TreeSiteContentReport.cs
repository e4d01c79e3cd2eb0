/*
 * Builds a file-level content tree rooted at a SharePoint object. The object comes from the
 * SharePoint objects filter or, when that filter is empty, from the connected site collection
 * named by the site collections filter. The repository returns the mapped structure at file level,
 * and TreeStructureBuilder arranges it under that object, tagging the nodes with the site type and
 * report type.
 */
using MivaVex.SecurityManager.Reports.Base;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using AutoMapper;

namespace MivaVex.SecurityManager.Reports.SiteDetailsReports
{

    [ReportDescriptor(ReportTypeEnum.TreeSiteContentReport, "Content")]
    public class TreeSiteContentReport : ReportBase<SiteContentTreeViewModel, SiteContentTreeViewModel>
    {
        protected readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        protected readonly ISitesRepository st;
        protected readonly IMapper _mapper;

        public TreeSiteContentReport(ITenantRepository tenantRepository,
            IMapper mapper,
            ISharePointObjectsRepository sharePointObjectsRepository,
            ISitesRepository sitesRepository) : base(tenantRepository)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            st = sitesRepository;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.Tree;
        }

        protected override async Task<SiteContentTreeViewModel> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var spoObjectId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();
            var connectedSiteDbId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).FirstOrDefault();

            var siteInfo = await st.GetConnectedSiteCollectionByDbId(connectedSiteDbId, _cancellationToken);

            // An empty filter gives 0, which selects the site collection's own object; .Value
            // throws InvalidOperationException if the site has none.
            if (spoObjectId == 0)
            {
                spoObjectId = siteInfo.SharePointObjectID.Value;
            }

            var SpoInfo = (await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(new[] { spoObjectId }, _cancellationToken))
                .FirstOrDefault();

            // The object lookup only decides whether the site's type is used; if the object is not
            // found, SharePoint is assumed.
            var siteType = SpoInfo != null ? siteInfo.SiteType : SiteTypeEnum.SharePoint;

            // Requests the structure at FileLevel for the single root id, and the builder then
            // nests the returned nodes starting from spoObjectId.
            var spoNodes = await _sharePointObjectsRepository.GetMappedStructureAsync(tenantId, new List<int>() { spoObjectId } ,
                ContentLevelDisplayEnum.FileLevel, _cancellationToken);

            var model = new SiteContentTreeViewModel
            {
                Children = TreeStructureBuilder.CreateTreeStructure<SiteContentTreeViewModel>(spoNodes,
                    spoObjectId,
                    siteType,
                    ReportType,
                    _mapper)
            };

            return model;
        }
    }
}
