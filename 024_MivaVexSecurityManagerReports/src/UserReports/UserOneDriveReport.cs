/*
 * Counts the files, the shared files and the externally shared files in one user's OneDrive.
 * loadDataInternal fetches the OneDrive record and maps its site collection to SharePoint object
 * ids. It then loads the object structure down to file level and collects the permission scope
 * ids. Role assignments for those scopes are fetched and grouped by scope, and the member lists of
 * every assigned group go into _groupMembersLookup. Finally each file node is walked. The lookup
 * must be built before isGroupExternal, getGroupMembers and getMembers run, since they read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.UserReports
{
    [ReportDescriptor(ReportTypeEnum.UserOneDriveReport, "User's OneDrive", "")]
    public class UserOneDriveReport : ReportBase<UserOneDriveInfo, UserOneDriveInfo>
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        /// <summary>
        /// Maps a parent group id to its direct members; rebuilt on each load and read recursively
        /// by getMembers.
        /// </summary>
        private Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> _groupMembersLookup;

        public UserOneDriveReport(
            ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository) : base(tenantRepository)
        {
            _principalRepository = principalRepository;
            _sitesRepository = sitesRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;

            ReportSettings.ControlType = ReportControlTypeEnum.Files;

            registerFilter(BuiltinFilters.TenantsFilter);
            registerFilter(BuiltinFilters.PrincipalsFilter);
        }

        protected override async Task<UserOneDriveInfo> loadDataInternal()
        {
            // Only the first tenant and principal values are used; an empty filter gives 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var principalId = _currentFilters.GetFilterValue<int>(BuiltinFilters.PrincipalsFilter).FirstOrDefault();

            var userOneDrive = await _principalRepository.GetUserOneDriveInfoAsync(principalId, _cancellationToken);

            if (userOneDrive == null)
            {
                // With no OneDrive record nothing further is queried and the report data is null.
                return null;
            }

            // Converts the one site collection id into the SharePoint object ids the structure
            // query expects.
            var siteOids = await _sitesRepository.GetSharePointObjectIdsFromSiteIds(tenantId, new List<int> { userOneDrive.ConnectedSiteCollectionID }, _cancellationToken);

            var sharePointObjectsMappings = await _sharePointObjectsRepository
                .GetMappedStructureAsync(tenantId, siteOids, ContentLevelDisplayEnum.Files, _cancellationToken);

            // Scope ids come from every node, folders included, so the assignment query covers all
            // of them even though only files are counted.
            var scopeIds = getScopeIdsFromMappings(sharePointObjectsMappings);

            var roleAssignments = new List<SpObjectPermission>();

            // One filter with IsAllSelected set is reused for every filter argument below, so none
            // of those queries is narrowed by principal or status.
            var allSelectedFilter = new FilterValue<int>() { IsAllSelected = true };
            // Skips the assignment query when there are no scopes; roleAssignments then stays
            // empty and no file counts as shared.
            if (scopeIds.Any())
            {
                roleAssignments = (await _sharePointObjectsRepository.GetRoleAssignmentsForScopeIdsAsync(tenantId, scopeIds.ToArray(),
                    allSelectedFilter, allSelectedFilter, allSelectedFilter, allSelectedFilter, _cancellationToken)).ToList();
            }

            // Besides the per-scope map, this returns the ids of every non-person principal
            // assigned, which the member lookup needs.
            var roleAssignmentMappings = createRoleAssignmentMap(scopeIds, roleAssignments, out var groupIds);

            _groupMembersLookup = await createGroupMembersLookup(tenantId, allSelectedFilter, allSelectedFilter, groupIds);

            foreach (var node in sharePointObjectsMappings.Values)
            {
                // TotalFiles adds every file node, shared or not, to whatever value the record
                // already held.
                userOneDrive.TotalFiles += node.Count(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.File);

                foreach (var directNode in node)
                {
                    // Only file nodes whose scope has at least one role assignment go on to be
                    // counted.
                    if (directNode.SharePointObjectTypeID != SharePointObjectTypeEnum.File ||
                        !roleAssignmentMappings.ContainsKey(directNode.PermissionScopeID))
                    {
                        continue;
                    }

                    var roleAssignment = roleAssignmentMappings[directNode.PermissionScopeID];
                    if (roleAssignment == null)
                    {
                        continue;
                    }
                    // Person assignments on the file plus every person reached through its
                    // assigned groups.
                    var directPermissions = roleAssignment.Where(r => r.PrincipalTypeID == (int)PrincipalTypeEnum.Person).ToList();

                    directPermissions.AddRange(getGroupMembers(roleAssignment));

                    // Example: a file granted to internal person A and to a Flexible-link group
                    // whose member B is external yields A and B; B is external, so
                    // ExternallyShared rises by 1, and SharedFiles rises by 1 as well.
                    if (directPermissions.Any(u => u.ExternalUser) || isGroupExternal(roleAssignment))
                    {
                        userOneDrive.ExternallyShared++;
                    }

                    // Every file node with assignments is counted as shared; other nodes are
                    // skipped above.
                    userOneDrive.SharedFiles++;
                }
            }


            return userOneDrive;
        }

        /// <summary>
        /// Checks the non-person assignments in order and stops at the first hit: a Flexible
        /// sharing-link group with any external person among its resolved members, or an anonymous
        /// edit or view link, which counts as external regardless of members.
        /// </summary>
        private bool isGroupExternal(List<SpObjectPermission> rs)
        {
            foreach (var sp in rs.Where(x => x.PrincipalTypeID != (int)PrincipalTypeEnum.Person))
            {
                if (sp.GroupSharingLinkKindID == (int)SharingLinkKindEnum.Flexible &&
                    getMembers(sp).Any(x => x.ExternalUser))
                {
                    return true;
                }

                if (sp.GroupSharingLinkKindID == (int)SharingLinkKindEnum.AnonymousEdit ||
                    sp.GroupSharingLinkKindID == (int)SharingLinkKindEnum.AnonymousView)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Flattens the person members of every non-person assignment into one list; a person
        /// reached through two groups appears twice.
        /// </summary>
        private IEnumerable<SpObjectPermission> getGroupMembers(List<SpObjectPermission> rs)
        {
            var result = new List<SpObjectPermission>();

            var groupPermissions = rs.Where(r => r.PrincipalTypeID != (int)PrincipalTypeEnum.Person).ToList();

            if (groupPermissions.Count == 0)
            {
                return result;
            }

            groupPermissions.ForEach(g =>
            {
                result.AddRange(getMembers(g));
            });

            return result;
        }

        /// <summary>
        /// Resolves a group to the persons beneath it by walking _groupMembersLookup: persons
        /// become lightweight permissions carrying id, type and external flag, nested groups are
        /// expanded by recursion, and an id missing from the lookup contributes nothing.
        /// </summary>
        private IEnumerable<SpObjectPermission> getMembers(SpObjectPermission spObjectPermission)
        {
            var result = new List<SpObjectPermission>();

            if (!_groupMembersLookup.ContainsKey(spObjectPermission.PrincipalID))
            {
                return result;
            }

            foreach (var member in _groupMembersLookup[spObjectPermission.PrincipalID])
            {
                if (member.PrincipalType == PrincipalTypeEnum.Person)
                {
                    result.Add(new SpObjectPermission()
                    {
                        PrincipalID = member.PrincipalID,
                        PrincipalTypeID = (int)member.PrincipalType,
                        ExternalUser = member.ExternalUser
                    });
                }
                else
                {
                    result.AddRange(getMembers(new SpObjectPermission()
                    {
                        ExternalUser = member.ExternalUser,
                        PrincipalID = member.PrincipalID,
                        PrincipalTypeID = (int)member.PrincipalType
                    }));
                }
            }

            return result;
        }

        /// <summary>
        /// Gathers the distinct permission scope ids of all nodes across all mapping entries; the
        /// set drops scopes shared by several objects.
        /// </summary>
        private HashSet<int> getScopeIdsFromMappings(Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings)
        {
            var result = new HashSet<int>();

            foreach (var sharePointObject in sharePointObjectsMappings)
            {
                foreach (var directNode in sharePointObject.Value)
                {
                    result.Add(directNode.PermissionScopeID);
                }
            }

            return result;
        }

        /// <summary>
        /// Groups assignments by ScopeID; scopes without assignments get no entry, which is what
        /// the ContainsKey test in the file loop relies on. Capacity is presized to the number of
        /// scopes.
        /// </summary>
        private Dictionary<int, List<SpObjectPermission>> createRoleAssignmentMap(HashSet<int> scopeIds, List<SpObjectPermission> roleAssignments, out HashSet<int> groupIds)
        {
            var ret = new Dictionary<int, List<SpObjectPermission>>(scopeIds.Count);
            groupIds = new HashSet<int>();

            foreach (var roleAssignment in roleAssignments)
            {
                if (!ret.ContainsKey(roleAssignment.ScopeID))
                {
                    ret[roleAssignment.ScopeID] = new List<SpObjectPermission>();
                }

                ret[roleAssignment.ScopeID].Add(roleAssignment);

                if (roleAssignment.PrincipalTypeID != (int)PrincipalTypeEnum.Person)
                {
                    groupIds.Add(roleAssignment.PrincipalID);
                }
            }

            return ret;
        }
        /// <summary>
        /// Fetches members of the given groups and indexes them by ParentID; entries with no
        /// ParentID are skipped because they cannot be attached to a group.
        /// </summary>
        private async Task<Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>> createGroupMembersLookup(int tenantId, FilterValue<int> principalIds, FilterValue<int> principalStatusIds, HashSet<int> groupIds)
        {
            var groupMembersLookup = new Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>();

            var groupMembers = await _principalRepository.GetGroupMembers(tenantId, groupIds.ToArray(), principalIds, principalStatusIds, _cancellationToken);

            foreach (var member in groupMembers)
            {
                if (!member.ParentID.HasValue)
                {
                    continue;
                }

                if (!groupMembersLookup.ContainsKey(member.ParentID.Value))
                {
                    groupMembersLookup[member.ParentID.Value] = new HashSet<PrincipalWithHierarchyInfo>();
                }

                groupMembersLookup[member.ParentID.Value].Add(member);
            }

            return groupMembersLookup;
        }
    }
}
