/*
 * Works out a permissions summary for one SharePoint object: how many users have access, how many
 * objects have unique permissions, how many anonymous links exist and how many external users
 * there are. Derived reports pass in a PermissionsSummaryViewModel and call one of two
 * calculators. The site-wide path runs four site-level queries at once. The folder or library path
 * walks the object's mapped structure, without files, to collect permission scope IDs and count
 * descendants with unique role assignments. Both paths resolve scopes to users through
 * getSharePointObjectUserStats. That method merges role-assignment principals with site
 * administrators, then expands groups and "_o" owner groups into individual users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Reports.Base;

namespace MivaVex.SecurityManager.Reports.PermissionsSummaryReports
{
    /// <summary>
    /// Concrete reports implement loadDataInternal and call the protected calculators, which share
    /// the injected repositories and the base class's cancellation token.
    /// </summary>
    public abstract class PermissionsSummaryBaseReport<TViewModel, TReportData> : ReportBase<TViewModel, TReportData>
        where TViewModel : class
    {
        #region Protected Properties

        /// <summary>
        /// Gets the sharepoint repository for database access
        /// </summary>
        protected readonly ISharePointObjectsRepository _sharePointObjectsRepository;

        /// <summary>
        /// Gets the principal repository for database access
        /// </summary>
        protected readonly IPrincipalRepository _principalRepository;

        /// <summary>
        /// Gets the report repository for report data access
        /// </summary>
        protected readonly IReportRepository _reportRepository;

        /// <summary>
        /// Gets the sites repository for site data access
        /// </summary>
        protected readonly ISitesRepository _sitesRepository;

        #endregion Protected Properties

        #region Protected Constructors

        /// <summary>
        /// Constructs an instance of PermissionsSummaryBaseReport
        /// </summary>
        /// <param name="tenantRepository"></param>
        /// <param name="sharePointObjectsRepository"></param>
        /// <param name="principalRepository"></param>
        /// <param name="reportRepository"></param>
        /// <param name="sitesRepository"></param>
        protected PermissionsSummaryBaseReport(ITenantRepository tenantRepository, ISharePointObjectsRepository sharePointObjectsRepository, IPrincipalRepository principalRepository, IReportRepository reportRepository, ISitesRepository sitesRepository) :
            base(tenantRepository)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _principalRepository = principalRepository;
            _reportRepository = reportRepository;
            _sitesRepository = sitesRepository;
        }

        #endregion Protected Constructors

        #region Protected Methods

        /// <summary>
        /// Re-declared abstract so each concrete report decides which object to summarise and what
        /// output shape to build.
        /// </summary>
        protected abstract override Task<TReportData> loadDataInternal();

        /// <summary>
        /// Loads the stats for the entire site.
        /// </summary>
        protected async Task calculateStatsForEntireSite(SharePointObjectInfo sharePointObject, PermissionsSummaryViewModel permissionsSummary)
        {
            // All four queries start before any await so they run concurrently; taskUsers itself
            // makes two sequential repository calls. Every query is keyed on ConnectedSiteID, so
            // the figures cover the whole site.
            Task<HashSet<int>> taskUsers = getSharePointObjectUserStats(sharePointObject);
            Task<int> taskUniquePermissions = _sharePointObjectsRepository.GetNumberOfObjectsWithUniquePermissionsOnSiteAsync(sharePointObject.ConnectedSiteID, _cancellationToken);
            Task<int> taskAnonymousLinks = _reportRepository.GetNumberOfAnonymousLinksOnSiteAsync(sharePointObject.ConnectedSiteID, _cancellationToken);
            Task<int?> taskExternalUsers = _sitesRepository.GetExternalUsersCountBySiteId(sharePointObject.ConnectedSiteID, _cancellationToken);

            // If any task faults, WhenAll throws and the summary is left untouched; after it
            // completes, the .Result reads below do not block.
            await Task.WhenAll(taskUsers, taskUniquePermissions, taskAnonymousLinks, taskExternalUsers);

            permissionsSummary.Users = taskUsers.Result.Count;
            permissionsSummary.ObjectsWithUniquePermissions = taskUniquePermissions.Result;
            // ExternalUsers stays nullable here, so a missing count is passed through as null
            // rather than zero.
            permissionsSummary.ExternalUsers = taskExternalUsers.Result;
            permissionsSummary.AnonymousLinks = taskAnonymousLinks.Result;
        }

        /// <summary>
        /// Loads the stats for a folder or library.
        /// </summary>
        protected async Task calculateStatsForObjectWithChildren(SharePointObjectInfo sharePointObject, PermissionsSummaryViewModel permissionsSummary)
        {
            // Counts descendants only; the selected object is excluded further down even when it
            // has unique permissions itself.
            int numOfObjectsWithUniquePermissions = 0;

            var selectedObjectIds = new List<int> { sharePointObject.ID };
            var structure = await _sharePointObjectsRepository.GetMappedStructureAsync(sharePointObject.TenantID, selectedObjectIds, ContentLevelDisplayEnum.WithoutFiles, _cancellationToken);
            // An empty list under key -1 ends the method early, so every summary field keeps
            // whatever value it had on entry.
            if (structure[-1].Count == 0)
            {
                return;
            }

            // The set removes duplicate scopes shared by inheriting nodes. For example, library
            // scope 10 with folders F1 and F2 inheriting 10 and F3 unique at 11 gives scopes {10,
            // 11} and a unique count of 1.
            var scopes = new HashSet<int>();
            foreach (var streeKvp in structure)
            {
                foreach (var node in streeKvp.Value)
                {
                    scopes.Add(node.PermissionScopeID);
                    // Skipping the selected object's own ID keeps the count limited to its
                    // children and deeper descendants.
                    if (node.ID != sharePointObject.ID && node.HasUniqueRoleAssignments)
                    {
                        numOfObjectsWithUniquePermissions++;
                    }
                }
            }

            // users and groups
            var userIds = await getSharePointObjectUserStats(sharePointObject, scopes.ToList());
            // External users are counted for the whole connected site, not just the selected
            // subtree, unlike the other figures on this path.
            var externalUsers = await _sitesRepository.GetExternalUsersCountBySiteId(sharePointObject.ConnectedSiteID, _cancellationToken);
            
            permissionsSummary.Users = userIds.Count;
            permissionsSummary.ExternalUsers = externalUsers;
            permissionsSummary.ObjectsWithUniquePermissions = numOfObjectsWithUniquePermissions;
            
            // anonymous links
              var anonymousAccessLinks = await _reportRepository.GetAnonymousAccessLinksForDescendants(sharePointObject.TenantID, selectedObjectIds, _cancellationToken);
            permissionsSummary.AnonymousLinks = anonymousAccessLinks.Count();
        }

        /// <summary>
        /// For the site path, the scopes come from the selected object's own mapped structure,
        /// without files, flattened and de-duplicated before user resolution.
        /// </summary>
        protected async Task<HashSet<int>> getSharePointObjectUserStats(SharePointObjectInfo sharePointObject)
        {
            var selectedObjectIds = new List<int> { sharePointObject.ID };
            var structure = await _sharePointObjectsRepository.GetMappedStructureAsync(sharePointObject.TenantID, selectedObjectIds, ContentLevelDisplayEnum.WithoutFiles, _cancellationToken);
            return await getSharePointObjectUserStats(sharePointObject, structure.Values.SelectMany(x => x.Select(y => y.PermissionScopeID)).Distinct().ToList());
        }

        /// <summary>
        /// Resolves a list of permission scopes to the distinct user principal IDs that can reach
        /// them, directly, through groups or as site administrators.
        /// </summary>
        protected async Task<HashSet<int>> getSharePointObjectUserStats(SharePointObjectInfo sharePointObject, List<int> scopes)
        {
            // The only filter is the scope list; the other four filters are all-selected, so every
            // role assignment on those scopes is returned.
            var roleAssignments = (await _sharePointObjectsRepository.GetRoleAssignmentsForScopeIdsAsync(sharePointObject.TenantID, new FilterValue<int>(scopes), FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, _cancellationToken)).ToList();           
            // Administrators of the connected site are added whatever the scopes are, so they
            // count even without an explicit role assignment in the subtree.
            var administrators = await _sitesRepository.GetAdministrators(sharePointObject.TenantID, new FilterValue<int>(new[] { sharePointObject.ConnectedSiteID }), null, _cancellationToken);

            var userIds = new HashSet<int>();
            var groupIds = new HashSet<int>();
            foreach (var roleAssignment in roleAssignments)
            {
                // Any principal type other than User is treated as a group and expanded later
                // through its members.
                if (roleAssignment.PrincipalTypeID != (int)PrincipalTypeEnum.User)
                {
                    groupIds.Add(roleAssignment.PrincipalID);
                }
                else
                {
                    userIds.Add(roleAssignment.PrincipalID);
                }
            }

            // owners of Microsoft 365 groups are held in the "_o" group
            var ownerGroupIds = new HashSet<int>();
            foreach (var administrator in administrators)
            {
                if (administrator.PrincipalType != PrincipalTypeEnum.User)
                {
                    // Non-user administrators of a unified-group site whose name ends in "_o" are
                    // resolved through GetGroupOwners; all other non-user administrators go to
                    // member expansion.
                    if (administrator.SiteType.IsUnifiedGroup() && administrator.Name.EndsWith("_o"))
                    {
                        ownerGroupIds.Add(administrator.PrincipalID);
                    }
                    else
                    {
                        groupIds.Add(administrator.PrincipalID);
                    }
                }
                else
                {
                    userIds.Add(administrator.PrincipalID);
                }
            }

            // The member and owner lookups run one after the other, each with its own collected ID
            // set.
            var members = await _principalRepository.GetGroupMembers(sharePointObject.TenantID, (FilterValue<int>)groupIds.ToArray(), FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, _cancellationToken, 32);
            var owners = await _principalRepository.GetGroupOwners(sharePointObject.TenantID, (FilterValue<int>)ownerGroupIds.ToArray(), FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, _cancellationToken, 32);

            foreach (var member in members)
            {
                // Only user rows that have a ParentID are added; rows for nested groups are
                // ignored. Because the set is shared, user 7 assigned directly and also in group 3
                // is still counted once.
                if (member.ParentID.HasValue && member.PrincipalType == PrincipalTypeEnum.User)
                {
                    userIds.Add(member.PrincipalID);
                }
            }

            foreach (var owner in owners)
            {
                if (owner.ParentID.HasValue && owner.PrincipalType == PrincipalTypeEnum.User)
                {
                    userIds.Add(owner.PrincipalID);
                }
            }

            // Callers use only the Count of this set.
            return userIds;
        }

        #endregion Protected Methods
    }
}
