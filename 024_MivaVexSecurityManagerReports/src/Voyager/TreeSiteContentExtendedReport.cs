/*
 * Builds a content tree for one SharePoint object and attaches activity figures from the Voyager
 * analytics service. It reads the tenant, object and site collection from the current filters and
 * resolves the connected site collection. When no object is chosen, it starts at that collection's
 * own object. It then loads the object and its mapped structure, turns the object's type id into
 * an activity query type, fetches activity for the date range and keys it by ObjectId. The tree
 * builder gets that dictionary only when it holds at least one entry.
 */
using AutoMapper;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.Point.Voyager.Enums;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(ReportTypeEnum.SharePointContent, "Content", "")]
    public class TreeSiteContentExtendedReport : VoyagerReportBase<SiteContentExtendedTreeViewModel, SiteContentExtendedTreeViewModel>
    {

        /// <summary>
        /// Supplies the object record and the mapped child structure the tree is built from.
        /// </summary>
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        /// <summary>
        /// Resolves the connected site collection, which gives the site GUID, the site type and the
        /// fallback object id.
        /// </summary>
        private readonly ISitesRepository _sitesRepository;
        /// <summary>
        /// Passed to the tree builder, which maps the structure into tree nodes.
        /// </summary>
        private readonly IMapper _mapper;

        public TreeSiteContentExtendedReport(IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository, IMapper mapper, ISharePointObjectsRepository sharePointObjectsRepository, ISitesRepository sitesRepository) : base(voyagerServiceClientFactory, tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _mapper = mapper;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            // Unlike the other Voyager reports shown, this constructor registers no filter itself.
            ReportSettings.ControlType = ReportControlTypeEnum.Tree;
        }

        protected override async Task<SiteContentExtendedTreeViewModel> loadDataInternal()
        {
            // First() throws when the tenant filter holds no value, so a tenant must always be
            // chosen.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            // FirstOrDefault gives 0 when no object is chosen, and the check below treats 0 as
            // "start at the site collection".
            var objectId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();
            // Gives 0 when no site collection is chosen, and that 0 is passed unchanged to the
            // site lookup.
            var siteCollectionId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).FirstOrDefault();

            var connectedSite = await _sitesRepository.GetConnectedSiteCollectionByDbId(siteCollectionId, _cancellationToken);

            if (objectId == 0)
            {
                // Nullable .Value throws InvalidOperationException when the connected site has no
                // SharePointObjectID.
                objectId = connectedSite.SharePointObjectID.Value;
            }

            // Queries with a one-element id array, and only the first returned record is used.
            var spoObjectData = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(new[] { objectId }, _cancellationToken);
            var spoData = spoObjectData.FirstOrDefault();
            // Takes the connected site's type when the object record was found, otherwise
            // SharePointOnline.
            var siteType = spoData != null ? connectedSite.SiteType : SiteTypeEnum.SharePointOnline;
            // AllObjects asks for every content level below objectId, not just containers.
            var structure = await _sharePointObjectsRepository.GetMappedStructureAsync(tenantId, new List<int> { objectId },
                SecurityManager.Base.Enums.Filters.ContentLevelDisplayEnum.AllObjects, _cancellationToken);

            List<TreeListData> treeNodes;
            var activityDictionary = new Dictionary<string, SharePointSiteContentActivity>();

            // The object's own SharePoint GUID goes to the service as objectId, while the
            // connected site's Guid is sent as siteId.
            var siteId = spoData?.SPGuid.ToString();
            var voyagerServiceClient = createVoyagerServiceClient();
            // Last30Days is passed to the date helper as its period argument.
            var dateRange = getAnalyticsDateFilterValue(DatePeriodEnum.Last30Days);

            ObjectTypeEnum type;
            // Only object type ids 1 (the site collection the tree starts at when no object is
            // chosen), 3, 2 and 6 map to an activity query type. Any other id, including a null
            // spoData, throws before the activity service is called.
            switch (spoData?.SPObjectTypeID)
            {
                case 1:
                    type = ObjectTypeEnum.Site;
                    break;
                case 3:
                    type = ObjectTypeEnum.Document;
                    break;
                case 2:
                    type = ObjectTypeEnum.Folder;
                    break;
                case 6:
                    type = ObjectTypeEnum.List;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // ToDictionary throws ArgumentException if the service returns two rows with the same
            // ObjectId.
            activityDictionary = (await voyagerServiceClient.GetSharePointContentActivityReport(
               startDate: dateRange.From,
               endDate: dateRange.To,
               siteId: connectedSite?.Guid.ToString(),
               objectType: type,
               objectId: siteId)).Result.ToDictionary(x => x.ObjectId, x => x);

            // With no activity rows, the overload without a dictionary is used rather than an
            // empty dictionary.
            if (activityDictionary.Any())
            {
                treeNodes = TreeStructureBuilder.CreateTreeStructure<SiteContentExtendedTreeViewModel>(structure, objectId, siteType, ReportType, _mapper, activityDictionary);
            }
            else
            {
                treeNodes = TreeStructureBuilder.CreateTreeStructure<SiteContentExtendedTreeViewModel>(structure, objectId, siteType, ReportType, _mapper);
            }

            // The returned root carries no data of its own, and the built nodes become its
            // children.
            return new SiteContentExtendedTreeViewModel()
            {
                Children = treeNodes,
            };
        }

    }
}
