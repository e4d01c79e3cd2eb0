/*
 * Builds the sharing-links tree report. loadDataInternal reads the tenant, site, link-type and
 * object filters, fetches sharing links either beneath selected objects or across selected sites,
 * then gathers the members of every SharePoint group tied to a link. mapRepositoryDataToViewModel
 * groups link nodes by SiteID, hangs group members under each link, and either lists the links
 * flat or nests them under one node per site. The _isSingleSiteMode flag set during loading
 * carries that choice into mapping, so loading must run first.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.SPO;
using Filters = MivaVex.SecurityManager.Business.Filters;

namespace MivaVex.SecurityManager.Reports.ExternallySharedReports
{
    [ReportDescriptor(ReportTypeEnum.SharingLinks, "Sharing Links", "$Resources:Business,Reports.ReportDescription.SharingLinksTreeReport", new[] { ReportTagEnum.ItemLevelPermissions, ReportTagEnum.LargeTenantUnfriendly, ReportTagEnum.LongPersisting, ReportTagEnum.Permissions })]
    public class SharingLinksTreeReport : ReportBase<SharingLinksTreeViewModel, SharingLinksTreeViewModel>
    {
        private readonly IReportRepository _reportRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IMapper _mapper;
        // Written in loadDataInternal and read in mapRepositoryDataToViewModel; true means link
        // nodes go straight under the root with no site nodes.
        private bool _isSingleSiteMode;

        public SharingLinksTreeReport(ITenantRepository tenantRepository, IReportRepository reportRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(tenantRepository)
        {
            _reportRepository = reportRepository;
            _principalRepository = principalRepository;
            _mapper = mapper;
	        // Registers the site collection and link type filters that loadDataInternal reads.
	        registerFilter(Filters.BuiltinFilters.SiteCollectionsFilter);
			registerFilter(Filters.BuiltinFilters.SharingLinksTypeFilter);
		}

        protected override async Task<SharingLinksTreeViewModel> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(Filters.BuiltinFilters.TenantsFilter).FirstOrDefault();
            var selectedSites = _currentFilters.GetFilterValue<int>(Filters.BuiltinFilters.SiteCollectionsFilter).ToList();
            var selectedLinkTypes = _currentFilters.GetFilterValue<int>(Filters.BuiltinFilters.SharingLinksTypeFilter).ToList();
            var selectedObjects = _currentFilters.GetFilterValue<int>(Filters.BuiltinFilters.SharePointObjectsFilter).ToList();
            IEnumerable<SharingLinksData> sharingLinks;

            // Choosing a Company kind also adds its NoExpEmail counterpart: CompanyEdit brings
            // NoExpEmailEdit, and CompanyView brings NoExpEmailView. The list reaches the
            // repository only in the site branch below.
            if (selectedLinkTypes.Contains((int) SharingLinkKindEnum.CompanyEdit))
            {
                selectedLinkTypes.Add((int) SharingLinkKindEnum.NoExpEmailEdit);
            }

	        if (selectedLinkTypes.Contains((int) SharingLinkKindEnum.CompanyView))
	        {
		        selectedLinkTypes.Add((int) SharingLinkKindEnum.NoExpEmailView);
			}

	        // Selected objects take precedence: links are fetched for their descendants, the site
	        // and link type selections are not passed, and the tree is built flat.
	        if (selectedObjects.Any())
            {
                sharingLinks = await _reportRepository.GetSharingAccessLinksForDescendants(tenantId, selectedObjects, _cancellationToken);
                _isSingleSiteMode = true;
            }
            else
            {
                // An empty link type list, or one holding the All option, means no type
                // restriction, so the overload without the type list is used.
                if (!selectedLinkTypes.Any() || selectedLinkTypes.Contains((int) SecurityManager.Base.Enums.Filters.FilterOptions.SharingLinkTypeFilterEnum.All))
                {
                    sharingLinks = await _reportRepository.GetSharingAccessLinksOnSites(tenantId, selectedSites, _cancellationToken);
                }
                else 
                {
                    sharingLinks = await _reportRepository.GetSharingAccessLinksOnSites(tenantId, selectedSites, _cancellationToken, selectedLinkTypes);
                }
                _isSingleSiteMode = false;
            }

            // Distinct associated group IDs are collected so that all members come from a single
            // repository call.
            var saGroupIds = new HashSet<int>();
            foreach (var link in sharingLinks)
            {
                if (link.AssociatedSharePointGroupID != null) saGroupIds.Add(link.AssociatedSharePointGroupID.Value);
            }
            var groupLookup = await createGroupMembersLookup(tenantId, saGroupIds);
            return mapRepositoryDataToViewModel(sharingLinks, groupLookup);

        }

        private async Task<Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>> createGroupMembersLookup(int tenantId, HashSet<int> groupIds)
        {
            var membershipLookup = new Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>();
            var unselected = new FilterValue<int>{IsAllSelected = true};
            var membershipForAssociatedGroups = await _principalRepository.GetGroupMembers(tenantId, groupIds.ToArray(), unselected, unselected, _cancellationToken);
            foreach (var membership in membershipForAssociatedGroups)
            {
                // Rows without a ParentID cannot be tied to a group and are skipped; the rest are
                // bucketed by ParentID, the group key the mapping step looks up.
                if (membership.ParentID == null) continue;
                if (!membershipLookup.ContainsKey(membership.ParentID.Value))
                {
                    membershipLookup[membership.ParentID.Value] = new HashSet<PrincipalWithHierarchyInfo>();
                }

                // Entries equal under PrincipalWithHierarchyInfo's equality are kept once per
                // group.
                membershipLookup[membership.ParentID.Value].Add(membership);
            }

            return membershipLookup;
        }

        // Returns a root node whose children are site nodes holding link nodes or, in single-site
        // mode, the link nodes themselves; member nodes sit under link nodes.
        protected SharingLinksTreeViewModel mapRepositoryDataToViewModel(IEnumerable<SharingLinksData> sharingLinks, Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupLookup)
        {
            var treeData = new SharingLinksTreeViewModel();
            var data = new List<SharingLinksTreeViewModel>();
            // Keyed by SiteID; a list is created only when a link for that site appears, so every
            // list holds at least one node, which the First() calls below rely on.
            var siteBasedLookup = new Dictionary<int, List<SharingLinksTreeViewModel>>();

            foreach (var tenantInfoEntity in sharingLinks)
            {
                if (!siteBasedLookup.ContainsKey(tenantInfoEntity.SiteID))
                {
                    siteBasedLookup.Add(tenantInfoEntity.SiteID, new List<SharingLinksTreeViewModel>());
                }

                var viewModel = _mapper.Map<SharingLinksData, SharingLinksTreeViewModel>(tenantInfoEntity, opt => opt.AfterMap((src, dest) =>
                {
                    dest.Actions = ActionsHelper.GetActions(dest, ReportType, null);
                }));

                if (tenantInfoEntity.AssociatedSharePointGroupID != null)
                {
                    // A link whose group has no entry in the lookup, for example because no
                    // members came back, gets no child nodes.
                    if (groupLookup.ContainsKey(tenantInfoEntity.AssociatedSharePointGroupID.Value))
                    {
                        IEnumerable<PrincipalWithHierarchyInfo> children = groupLookup[tenantInfoEntity.AssociatedSharePointGroupID.Value];
                        // For Company edit and view links, members whose AccountEnabled is false
                        // are left out; true and null both pass the != false test.
                        if (tenantInfoEntity.SharingLinkKindID == (int) SharingLinkKindEnum.CompanyEdit ||
                            tenantInfoEntity.SharingLinkKindID == (int) SharingLinkKindEnum.CompanyView)
                            children = children.Where(x => x.AccountEnabled != false);
                        foreach (var principal in children)
                        {
                            // Each member node carries the link's site, item, link kind and group,
                            // along with the principal's own ID, name and status flags.
                            var item = new SharingLinksTreeViewModel
                            {
                                SiteID = tenantInfoEntity.SiteID,
                                DatabaseId = principal.PrincipalID,
                                Name = principal.DisplayName,
                                EntityType = EntityTypeEnum.Principal,
                                IsDeleted = principal.IsDeleted,
                                IsExternalUser = principal.ExternalUser,
                                SignInEnabled = principal.AccountEnabled,
                                SharePointObjectId = tenantInfoEntity.ItemDatabaseID,
                                LinkTypeID = tenantInfoEntity.SharingLinkKindID,
                                AssociatedSharePointGroupID = tenantInfoEntity.AssociatedSharePointGroupID
                            };
                            item.Actions = ActionsHelper.GetActions(item, ReportType, null);
                            viewModel.Children.Add(item);
                        }
                    }
                }

                siteBasedLookup[tenantInfoEntity.SiteID].Add(viewModel);
            }

            foreach (var site in siteBasedLookup.Keys)
            {
                // In single-site mode, links from all sites land side by side, and the final name
                // sort re-sorts them together. Because OrderBy is stable, the per-site type
                // ordering survives only among nodes with equal names.
                if (_isSingleSiteMode == true)
                {
                    // Items rank as 100 and every other object type by its enum value, so Items
                    // follow any type valued below 100. Ties break by name, then by creation time.
                    data.AddRange(siteBasedLookup[site]
                        .OrderBy(x => x.SharePointObjectType == SharePointObjectTypeEnum.Item ? 100 : (int) x.SharePointObjectType)
                        .ThenBy(x => x.Name)
                        .ThenBy(x => x.CreatedOn)
                    );
                }
                else
                {
                    // The site node's name and type come from the first link in that site's list,
                    // and the site ID doubles as its DatabaseId.
                    var siteData = new SharingLinksTreeViewModel
                    {
                        SiteID = site,
                        DatabaseId = site,
                        Name = siteBasedLookup[site].First().SiteName,
                        EntityType = EntityTypeEnum.Site,
                        SiteType = siteBasedLookup[site].First().SiteType,
                    };
                    siteData.Actions = ActionsHelper.GetActions(siteData, ReportType, null);

                    siteData.Children.AddRange(siteBasedLookup[site]
                        .OrderBy(x => x.SharePointObjectType == SharePointObjectTypeEnum.Item ? 100 : (int) x.SharePointObjectType)
                        .ThenBy(x => x.Name)
                        .ThenBy(x => x.CreatedOn)
                    );
                    data.Add(siteData);
                }
            }

            // Top-level nodes, whether sites or links, are ordered by name, so the Dictionary's
            // key order does not decide the output.
            treeData.Children.AddRange(data.OrderBy(x => x.Name));
            return treeData;
        }
    }
}
