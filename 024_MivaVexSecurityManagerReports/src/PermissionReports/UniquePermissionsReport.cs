/*
 * Builds the unique permissions report tree, keeping only the branches that lead to SharePoint
 * objects with their own role assignments. loadDataInternal reads the tenant, site collection,
 * SharePoint object and content level filters, and caches basic site infos in _siteInfosById. It
 * then fetches a structure that maps each parent object id to its child nodes.
 * TransformToUniquePermissionsTreeViewModel walks that structure from RootSpObjectId, recursing
 * through generateUniquePermissionsSubTree. Each node's view model takes its site type and name
 * from the cached site infos, so the cache must be filled before the transform runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.PermissionReports
{
    [ReportDescriptor(ReportTypeEnum.UniquePermissions, "Unique Permissions", "$Resources:Business,Reports.ReportDescription.UniquePermissionsReport", ReportTagEnum.ModelBased, ReportTagEnum.Permissions, ReportTagEnum.Filtered)]
    public class UniquePermissionsReport : ReportBase<UniquePermissionsTreeViewModel, UniquePermissionsTreeViewModel>
    {
        /// <summary>
        /// Key in the mapped structure under which the top-level nodes are listed.
        /// </summary>
        private const int RootSpObjectId = -1;

        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IMapper _mapper;

        /// <summary>
        /// Assigned by loadDataInternal and read during conversion. It is null until then, so
        /// calling the public transform before loading data fails on the first site lookup.
        /// </summary>
        private Dictionary<int, SiteInfoBase> _siteInfosById;

        public UniquePermissionsReport(ITenantRepository tenantRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            ISitesRepository sitesRepository,
            IMapper mapper)
        : base(tenantRepository)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _sitesRepository = sitesRepository;
            _mapper = mapper;

            ReportSettings.ControlType = ReportControlTypeEnum.None;

            registerFilter(BuiltinFilters.SiteCollectionsFilter);
            registerFilter(BuiltinFilters.ContentLevelDisplayFilter);
        }

        /// <summary>
        /// Supplies ItemFolderFile as the default value of the content level filter, which
        /// loadDataInternal later reads with FirstOrDefault.
        /// </summary>
        protected override IFilters setFilterValues(IFilters originalFilters)
        {

            originalFilters.AddDefaultFilterValue(BuiltinFilters.ContentLevelDisplayFilter,
                new FilterValue<ContentLevelDisplayEnum>(new[] { ContentLevelDisplayEnum.ItemFolderFile }));

            return originalFilters;
        }

        protected override async Task<UniquePermissionsTreeViewModel> loadDataInternal()
        {
            // With no tenant value, FirstOrDefault yields 0.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var siteCollectionsFilterValue = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);
            var siteCollectionIds = siteCollectionsFilterValue.ToList();

            // When every site collection is selected, the cache is loaded for the whole tenant
            // rather than for the listed ids.
            if (siteCollectionsFilterValue.IsAllSelected)
            {
                _siteInfosById = await _sitesRepository.GetAllBasicSiteInfosByIdAsync(tenantId, _cancellationToken);
            }
            else
            {
                _siteInfosById = await _sitesRepository.GetBasicSiteInfosByIdAsync(tenantId, _cancellationToken, siteCollectionIds);
            }

            var sharePointObjectIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).ToList();

            // Explicitly chosen SharePoint objects take precedence. Only when that filter is empty
            // are the object ids derived from the selected site collections.
            if (!sharePointObjectIds.Any())
            {
                sharePointObjectIds = await _sitesRepository.GetSharePointObjectIdsFromSiteIds(tenantId, siteCollectionIds, _cancellationToken);
            }

            var contentLevelDisplay = _currentFilters.GetFilterValue<ContentLevelDisplayEnum>(BuiltinFilters.ContentLevelDisplayFilter).FirstOrDefault();

            // The result maps each parent object id to its children, with the top-level nodes
            // under RootSpObjectId.
            var uniquePermissionsStructure = await _sharePointObjectsRepository.GetMappedStructureAsync(tenantId, sharePointObjectIds, contentLevelDisplay, _cancellationToken);

            return TransformToUniquePermissionsTreeViewModel(uniquePermissionsStructure);
        }

        /// <summary>
        /// A top-level node is kept only when something in its subtree has unique permissions; its
        /// own flag is not checked here. Kept nodes are then sorted by SiteName with the default
        /// string comparison.
        /// </summary>
        public UniquePermissionsTreeViewModel TransformToUniquePermissionsTreeViewModel(Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings)
        {
            var uniquePermissionsModel = new UniquePermissionsTreeViewModel();
            var childrenNodes = new List<UniquePermissionsTreeViewModel>();

            // The mapped structure always holds an entry under RootSpObjectId, also for an empty
            // result.
            foreach (var node in sharePointObjectsMappings[RootSpObjectId])
            {
                var transformedNode = convertSpObjectToUniquePermissionsViewModel(node);
                var hasUniquePermissionsInSubtree = generateUniquePermissionsSubTree(transformedNode, sharePointObjectsMappings);

                if (hasUniquePermissionsInSubtree)
                {
                    childrenNodes.Add(transformedNode);
                }
            }

            var orderedChildrenNodes = childrenNodes.OrderBy(x => x.SiteName).ToList();

            uniquePermissionsModel.Children.AddRange(orderedChildrenNodes);

            return uniquePermissionsModel;
        }

        /// <summary>
        /// Fills node.Children with the kept children and returns true if any child was kept.
        /// Example: node A has a child list L with unique assignments, and L's only child is a file
        /// F without them. F has no entry, so its call returns false and F is dropped. L is kept by
        /// its own flag, so A returns true.
        /// </summary>
        private bool generateUniquePermissionsSubTree(UniquePermissionsTreeViewModel node, Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings)
        {
            int nodeDatabaseId = node.DatabaseId;
            List<SharePointObjectNode> children;

            // Children sort by type value, with files given key 100 so they follow any type whose
            // value is below 100, and then by name ignoring case.
            if (sharePointObjectsMappings.ContainsKey(nodeDatabaseId))
            {
                //Order the sharePointObjects, explicitly putting the files at the bottom of the list
                children = sharePointObjectsMappings[nodeDatabaseId]
                    .OrderBy(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.File ? 100 : (int)x.SharePointObjectTypeID)
                    .ThenBy(x => x.Name, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
            else
            {
                // A node without an entry is a leaf, so the loop below does nothing and false is
                // returned.
                children = new List<SharePointObjectNode>();
            }

            bool hasAnyUniquePermissions = false;
            foreach (var child in children)
            {
                var transformedNode = convertSpObjectToUniquePermissionsViewModel(child);
                bool hasUniquePermissionsInSubtree = generateUniquePermissionsSubTree(transformedNode, sharePointObjectsMappings);

                // A child counts on its own only if it has unique role assignments and is neither
                // a Web nor a root web. A Web with unique assignments therefore stays only when
                // one of its descendants qualifies.
                hasUniquePermissionsInSubtree |= child.HasUniqueRoleAssignments &&
                                                 child.SharePointObjectTypeID != SharePointObjectTypeEnum.Web &&
                                                 child.IsRootWeb == false;

                if (hasUniquePermissionsInSubtree)
                {
                    node.Children.Add(transformedNode);
                }

                // The loop continues after a hit, so every qualifying sibling is still added.
                hasAnyUniquePermissions |= hasUniquePermissionsInSubtree;
            }

            return hasAnyUniquePermissions;
        }

        private UniquePermissionsTreeViewModel convertSpObjectToUniquePermissionsViewModel(SharePointObjectNode spObject)
        {
            var siteType = getSpObjectSiteType(spObject);
            // The site type is resolved before mapping. Inside AfterMap, SiteType and SiteName are
            // set before GetActions runs, so the actions are computed from a destination that
            // already holds both.
            var mappedObject = _mapper.Map<SharePointObjectNode, UniquePermissionsTreeViewModel>(spObject,
                opt => opt.AfterMap((src, dest) =>
                {
                    dest.SiteType = siteType;
                    dest.SiteName = getSpObjectSiteName(src);
                    dest.Actions = ActionsHelper.GetActions(dest, ReportType);
                }));

            return mappedObject;
        }

        private SiteTypeEnum getSpObjectSiteType(SharePointObjectNode spObject)
        {
            if (!_siteInfosById.ContainsKey(spObject.SiteID))
            {
                //If the site info cannot be located we make a presumtion the site is SPO
                return SiteTypeEnum.SPO;
            }

            return _siteInfosById[spObject.SiteID].SiteType;
        }

        private string getSpObjectSiteName(SharePointObjectNode spObject)
        {
            if (!_siteInfosById.ContainsKey(spObject.SiteID))
            {
                // An unknown site gives an empty name, which sorts ahead of any non-empty name
                // among the top-level nodes.
                return string.Empty;
            }

            return _siteInfosById[spObject.SiteID].SiteName;
        }
    }
}
