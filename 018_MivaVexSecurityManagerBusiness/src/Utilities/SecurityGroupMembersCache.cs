/*
 * Caches, for one tenant, the principals that belong to or own security groups, loading them from
 * the principal repository on the first request for a group id and answering later requests from
 * in-memory dictionaries. Members and owners live in separate lookups, each filled by its own
 * fetch path; when owners are included, the owners of the requested groups are also merged into
 * the member lists. Every requested id ends up with a list, possibly empty, so a group with no
 * principals is not queried again. PopulateCache loads many groups' members in one repository
 * round trip instead of one per group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Utilities.Extensions;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class SecurityGroupMembersCache
    {
        /// <summary>
        /// Keyed by group id; each value is a member list with duplicate principal ids removed, and
        /// it is handed out by reference to every caller.
        /// </summary>
        private readonly Dictionary<int, List<PrincipalWithHierarchyInfo>> _groupMembersLookup;
        /// <summary>
        /// Keyed by group id and filled only through fetchOwners, separate from the member lookup
        /// even when owners are merged into members.
        /// </summary>
        private readonly Dictionary<int, List<PrincipalWithHierarchyInfo>> _groupOwnersLookup;
        private readonly IPrincipalRepository _principalRepository;
        /// <summary>
        /// Set once in the constructor; decides whether member lists also contain owners.
        /// </summary>
        private readonly bool _includeOwners;

        public SecurityGroupMembersCache(int tenantId, IPrincipalRepository principalRepository, bool includeOwners = true)
        {
            TenantId = tenantId;
            _principalRepository = principalRepository;
            _groupMembersLookup = new Dictionary<int, List<PrincipalWithHierarchyInfo>>();
            _groupOwnersLookup = new Dictionary<int, List<PrincipalWithHierarchyInfo>>();
            _includeOwners = includeOwners;
        }

        public int TenantId { get; }

        /// <summary>
        /// A cache hit returns the stored list instance itself, so a change a caller makes to it is
        /// seen by later callers. The empty list in the fallback is not stored.
        /// </summary>
        public async Task<List<PrincipalWithHierarchyInfo>> GetSecurityGroupMembers(int groupId)
        {

            if (_groupMembersLookup.TryGetValue(groupId, out List<PrincipalWithHierarchyInfo> existingPrincipals))
            {
                return existingPrincipals;
            }

            await fetchMembers(groupId);

            return _groupMembersLookup.TryGetValue(groupId, out List<PrincipalWithHierarchyInfo> principals)
                ? principals
                : new List<PrincipalWithHierarchyInfo>();
        }

        public async Task<List<PrincipalWithHierarchyInfo>> GetSecurityGroupOwners(int groupId)
        {

            if (_groupOwnersLookup.TryGetValue(groupId, out List<PrincipalWithHierarchyInfo> existingPrincipals))
            {
                return existingPrincipals;
            }

            await fetchOwners(groupId);

            return _groupOwnersLookup.TryGetValue(groupId, out List<PrincipalWithHierarchyInfo> principals)
                ? principals
                : new List<PrincipalWithHierarchyInfo>();
        }

        /// <summary>
        /// Fills only the member lookup; owner lists are still fetched one group at a time by
        /// GetSecurityGroupOwners.
        /// </summary>
        public Task PopulateCache(IEnumerable<int> groupIds)
        {
            return fetchMembers(groupIds.ToArray());
        }

        private async Task fetchMembers(params int[] groupIds)
        {
            var allFilter = new FilterValue<int> { IsAllSelected = true };
            // Ids already in the member lookup are left out of the query, so repeated calls only
            // ask the repository for new groups.
            var groupIdFilter = new FilterValue<int>(groupIds.Where(id => !_groupMembersLookup.ContainsKey(id)).ToList());

            var groupMembers = await _principalRepository
                .GetGroupMembers(TenantId, groupIdFilter, allFilter, allFilter, CancellationToken.None, 32);
            // With owners included, the owners of the requested groups are merged into their member
            // lists; owners of AAD groups found among their members are fetched as well.
            if (_includeOwners)
            {
                // Member rows of an AAD group type add their principal ids to the owner query; the
                // HashSet below removes duplicates between these and the requested ids.
                var additionalGroupIds = groupMembers
                    .Where(gm => gm.PrincipalType.IsAadGroupType())
                    .Select(gm => gm.PrincipalID);

                var allGroupIds = new HashSet<int>(groupIds);
                allGroupIds.AddRange(additionalGroupIds);
                // Rebuilt from the widened set, again skipping ids already cached.
                groupIdFilter = new FilterValue<int>(allGroupIds.Where(id => !_groupMembersLookup.ContainsKey(id)).ToList());

                groupMembers.AddRange(
                    await _principalRepository.GetGroupOwners(TenantId, groupIdFilter, allFilter, allFilter, CancellationToken.None, 32)
                );
            }

            var groupsWithMembers = new HashSet<int>();
            var lookup = groupMembers.GroupBy(d => d.ParentID);

            foreach (var grouping in lookup)
            {
                // Only groupings whose parent is one of the requested ids are stored; rows without
                // a parent, or whose parent is some other group, are not kept.
                if (grouping.Key.HasValue && groupIds.Contains(grouping.Key.Value))
                {
                    groupsWithMembers.Add(grouping.Key.Value);
                    // A principal reached more than once, for example as both member and owner, is
                    // kept once, the first row winning: rows with PrincipalID 5, 7, 5 give 5, 7.
                    _groupMembersLookup[grouping.Key.Value] = grouping.ToList().DistinctBy(gd => gd.PrincipalID).ToList();
                }
            }

            // Requested groups with no rows get an empty list, so they count as cached; an id
            // cached earlier keeps its existing list.
            foreach (var groupIdWithNoMembers in groupIds.Where(id => !groupsWithMembers.Contains(id) && !_groupMembersLookup.ContainsKey(id)))
            {
                _groupMembersLookup[groupIdWithNoMembers] = new List<PrincipalWithHierarchyInfo>();
            }
        }

        /// <summary>
        /// Unlike fetchMembers, stores every grouping that has a parent id, not only requested
        /// ones, and sets an empty list for each requested id that got no owner rows.
        /// </summary>
        private async Task fetchOwners(params int[] groupIds)
        {
            var allFilter = new FilterValue<int> { IsAllSelected = true };
            var groupIdFilter = new FilterValue<int>(groupIds.Where(id => !_groupOwnersLookup.ContainsKey(id)).ToList());
            var groupOwners = await _principalRepository
                .GetGroupOwners(TenantId, groupIdFilter, allFilter, allFilter, CancellationToken.None, 32);

            var groupsWithOwners = new HashSet<int>();
            var lookup = groupOwners.GroupBy(d => d.ParentID);

            foreach (var grouping in lookup)
            {
                if (grouping.Key.HasValue)
                {
                    groupsWithOwners.Add(grouping.Key.Value);
                    _groupOwnersLookup[grouping.Key.Value] = grouping.ToList().DistinctBy(gd => gd.PrincipalID).ToList();
                }
            }

            foreach (var groupIdWithNoOwners in groupIds.Where(id => !groupsWithOwners.Contains(id)))
            {
                _groupOwnersLookup[groupIdWithNoOwners] = new List<PrincipalWithHierarchyInfo>();
            }
        }
    }
}
