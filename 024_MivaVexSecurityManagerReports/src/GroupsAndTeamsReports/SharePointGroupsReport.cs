/*
 * Builds a tree of site collections, their SharePoint groups and the nested members of those
 * groups. It reads the tenant and site filters and loads non-OneDrive sites sorted by name. Group
 * metadata is then loaded for only those sites. Two lookups are built once and shared by all
 * sites: site ID to groups, and parent principal ID to member rows. The member lookup also holds
 * the owners of connected-site AAD groups whose names end in "_o". Each site node then receives
 * its groups, and the members under each group are nested recursively up to 32 levels deep.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.Groups_SharePointGroups_v2, "SharePoint Groups", "$Resources:Business,Reports.ReportDescription.SharePointGroups", ReportTagEnum.SharePointGroups)]
    public class SharePointGroupsReport : ReportBase<SharePointGroupsViewModel, SharePointGroupsViewModel>
    {
        /// <summary>
        /// The same list instance is assigned to every group node as its row actions.
        /// </summary>
        private readonly List<string> _actions = new List<string>(){RowActions.GroupAccessReport};
        private readonly ISitesRepository _sitesRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IMapper _mapper;
        /// <summary>
        /// Given only to users who sit directly under a SharePoint group; users reached through
        /// nested groups get no actions.
        /// </summary>
        private static readonly List<string> _memberActions = new List<string> {RowActions.RemoveUsersFromSharePointGroupSingleSelect};
        public SharePointGroupsReport(ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            IPrincipalRepository principalRepository,
            IMapper mapper
        ) : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _principalRepository = principalRepository;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.Site;
            registerFilter(BuiltinFilters.SiteCollectionsFilter);
        }

        protected override async Task<SharePointGroupsViewModel> loadDataInternal()
        {
            var root = new SharePointGroupsViewModel();

            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var siteCollectionFilterValue = _currentFilters.GetThrottledFilterValue<int>(BuiltinFilters.SiteCollectionsFilter, out var throttlingState);
            // Records whether the site filter was cut short, so the report can be flagged as
            // throttled.
            markAsThrottled(throttlingState);

            // OneDrive sites are excluded here, and this sorted order becomes the order of the
            // site nodes in the tree.
            var siteInfos = (await _sitesRepository.GetBasicSiteInfosAsync(tenantId, _cancellationToken, siteCollectionFilterValue)).Where(x => !x.SiteType.IsOneDrive()).OrderBy(x => x.SiteName).ToList();

            // The filter is replaced by the IDs of the remaining sites. For example, if sites 1, 2
            // and 3 are selected and site 2 is a OneDrive, the metadata query gets only 1 and 3.
            siteCollectionFilterValue = new FilterValue<int>(siteInfos.Select(x=>x.DatabaseId));
            var spGroupsMetaData = await _principalRepository.GetSharePointGroupsPermissionMetaData(tenantId, siteCollectionFilterValue);
            IEnumerable<int> spGroupsIds = spGroupsMetaData.Select(s => s.PrincipalID);

            var spGroupsDict = createSpGroupDict(spGroupsMetaData);
            // Members of all groups are fetched once here rather than once per site.
            var groupMembersLookup = await createMembersLookup(tenantId, spGroupsIds);

            foreach (var siteInfo in siteInfos)
            {
                var siteNode = _mapper.Map<SharePointGroupsViewModel>(siteInfo);
                siteNode.IsRootWeb = true;
                buildObjectTree(siteNode, spGroupsDict, groupMembersLookup);
                root.Children.Add(siteNode);
            }

            return root;
        }

        private void buildObjectTree(SharePointGroupsViewModel siteNode, Dictionary<int, List<SharePointGroupPermissionMetaData>> spGroupsDict, Dictionary<int,HashSet<PrincipalWithHierarchyInfo>>groupMembersDictionary)
        {
            // A site with no SharePoint groups is still added to the root, just with no children.
            if (!spGroupsDict.TryGetValue(siteNode.DatabaseId, out var spGroups))
            {
                return;
            }
            
            foreach (var spGroup in spGroups)
            {
                var spGroupTree = new SharePointGroupsViewModel
                {
                    Actions = _actions,
                    DatabaseId = spGroup.PrincipalID,
                    Name = spGroup.Name,
                    EntityType = EntityTypeEnum.SiteCollectionRoot,
                    PrincipalType = PrincipalTypeEnum.SharePointGroup,
                    Access = spGroup.Access
                };
                // A group with permission on the root web keeps the Access text from the
                // repository. One with permission only below the root web gets "Permissions on
                // child object", and one with no permission gets "No permissions".
                if (spGroup.HasPermission)
                {
                    if(!spGroup.HasPermissionOnRootWeb)
                    {
                        spGroupTree.Access = "Permissions on child object";
                    }
                }
                else
                {
                    spGroupTree.Access = "No permissions";
                }

                // Recursion starts at depth 0; a null result means the group has no entries in the
                // member lookup.
                var spGroupMembers = buildMembersTree(spGroup.PrincipalID, PrincipalTypeEnum.SharePointGroup, groupMembersDictionary, 0, maxDepth:32);
                if (spGroupMembers != null)
                {
                    spGroupTree.Children.AddRange(spGroupMembers);
                }
                siteNode.Children.Add(spGroupTree);
            }
        }

        private Dictionary<int,List<SharePointGroupPermissionMetaData>> createSpGroupDict(IEnumerable<SharePointGroupPermissionMetaData> spGroupsMetaData)
        {
            // Groups are bucketed by SiteId and keep the order in which the repository returned
            // them.
            Dictionary<int, List<SharePointGroupPermissionMetaData>> siteToSpGroupMap = new Dictionary<int, List<SharePointGroupPermissionMetaData>>();
            foreach (var spGroup in spGroupsMetaData)
            {
                if (!siteToSpGroupMap.ContainsKey(spGroup.SiteId))
                {
                    siteToSpGroupMap[spGroup.SiteId] = new List<SharePointGroupPermissionMetaData>();
                }

                siteToSpGroupMap[spGroup.SiteId].Add(spGroup);
            }

            return siteToSpGroupMap;
        }

        private async Task<Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>> createMembersLookup(int tenantId, IEnumerable<int> groupIds)
        {
            // links parent group to members
            var groupMembersLookup = new Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>();
            var groupMembers = await _principalRepository.GetGroupMembers(tenantId, new FilterValue<int>(groupIds), FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, _cancellationToken, 32);

            // Rows without a ParentID cannot be attached to any group, so they are skipped. The
            // HashSet drops a row that equals, by the type's own equality, one already stored
            // under the same parent.
            foreach (var groupMember in groupMembers.Where(p=>p.ParentID.HasValue))
            {
                if (!groupMembersLookup.ContainsKey(groupMember.ParentID!.Value))
                {
                    groupMembersLookup[groupMember.ParentID.Value] = new HashSet<PrincipalWithHierarchyInfo>();
                }

                groupMembersLookup[groupMember.ParentID!.Value].Add(groupMember);
            }

            // get AAD groups with Space Owners
            var spGroupsWithAzureAdGroups = groupMembersLookup
                .Values // all groups
                .SelectMany(group => group
                    .Where(x =>
                        x.PrincipalType.IsAadGroupWithConnectedSiteType() && x.Name.EndsWith("_o")
                    ).Select(x=>x.PrincipalID)
                );

            
            // Owners are stored in the same lookup under their ParentID. As a result,
            // buildMembersTree nests them under that AAD group exactly like ordinary members.
            var groupOwners = await _principalRepository.GetGroupOwners(tenantId, new FilterValue<int>(spGroupsWithAzureAdGroups), FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, _cancellationToken, 32);
            foreach (var owner in groupOwners.Where(p => p.ParentID.HasValue))
            {
                if (!groupMembersLookup.ContainsKey(owner.ParentID!.Value))
                {
                    groupMembersLookup[owner.ParentID.Value] = new HashSet<PrincipalWithHierarchyInfo>();
                }

                groupMembersLookup[owner.ParentID!.Value].Add(owner);
            }
            return groupMembersLookup;
        }

        private List<SharePointGroupsViewModel>? buildMembersTree(int groupId, PrincipalTypeEnum parentPrincipalType, Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup, int depth, int maxDepth = 32)
        {
            // The depth cap also ends cycles, such as a group that contains itself. With maxDepth
            // 32, calls at depths 0 to 31 return members, and the call at depth 32 returns null.
            if (!groupMembersLookup.ContainsKey(groupId) || depth == maxDepth)
            {
                return null;
            }

            List<SharePointGroupsViewModel> memberNodes = new List<SharePointGroupsViewModel>();
            foreach (var member in groupMembersLookup[groupId])
            {
                var memberNode = _mapper.Map<SharePointGroupsViewModel>(member);
                // GroupId records which group this node is listed under, so the same principal can
                // appear under several groups.
                memberNode.GroupId = groupId;
                // Any non-user member is expanded further, keyed by the mapped node's DatabaseId
                // and PrincipalType. Users end the branch.
                if (member.PrincipalType != PrincipalTypeEnum.User)
                {
                    var childMembers = buildMembersTree(memberNode.DatabaseId, memberNode.PrincipalType, groupMembersLookup, depth + 1, maxDepth);
                    if (childMembers != null)
                    {
                        memberNode.Children.AddRange(childMembers);
                    }
                }
                else if (parentPrincipalType == PrincipalTypeEnum.SharePointGroup)
                {
                    memberNode.Actions = _memberActions;
                }
                memberNodes.Add(memberNode);
            }

            return memberNodes;
        }
    }
}
