/*
 * Builds a tree report of who holds privileged access in one tenant. The top level holds global
 * role nodes and then one node per site, each listing the users found for it. loadDataInternal
 * reads the tenant and access-type filters and loads site administrators and full-control
 * principals in bulk. It then loads group members and owners for the groups among them and builds
 * each site's user list. resolveGroups recursively flattens those groups into individual users,
 * using lookups built once per report. Every site shares these lookups, while each site gets its
 * own set of already-resolved groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Utilities.Extensions;

namespace MivaVex.SecurityManager.Reports.PermissionReports
{
    /// <summary>
    /// Registers the report under its report type with multi-row grid selection; the constructor
    /// sets the list control type and adds the privileged-access-type filter on top of the base
    /// filters.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.UsersWithPrivilegedAccessReport, "Users with Privileged Access", "$Resources:Business,Reports.ReportDescription.UsersWithPrivilegedAccess", ReportTagEnum.UserReport, ReportTagEnum.UsersReport, SelectionType = Business.Enums.GridSelectionTypeEnum.Multi)]
    public class UsersWithPrivilegedAccessReport : ReportBase<UserWithPrivilegedAccessViewModel, UserWithPrivilegedAccessViewModel>
    {
        /// <summary>
        /// Site data source: visible site infos, site collection administrators and full-control
        /// principals per site.
        /// </summary>
        private readonly ISitesRepository _sitesRepository;
        /// <summary>
        /// Principal data source: tenant-wide user roles, group memberships and group owners.
        /// </summary>
        private readonly IPrincipalRepository _principalRepository;
        /// <summary>
        /// Converts repository records into view models; several calls add AfterMap steps that fill
        /// in site-specific fields.
        /// </summary>
        private readonly IMapper _mapper;

        public UsersWithPrivilegedAccessReport(ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository,
            ISitesRepository sitesRepository,
            IMapper mapper)
        : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _principalRepository = principalRepository;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.List;
            registerFilter(BuiltinFilters.PrivilegedAccessTypeFilter);
        }

        /// <summary>
        /// Reads both filters, then fills the root node with global role nodes followed by site
        /// nodes sorted by name. The root may return holding only role nodes when no site-level
        /// data was requested or found.
        /// </summary>
        protected override async Task<UserWithPrivilegedAccessViewModel> loadDataInternal()
        {
            // Only the first tenant value is used; with no tenant selected this is default(int),
            // which is zero.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var privilegedAccessTypeFilter = _currentFilters.GetFilterValue<PrivilegedAccessTypeEnum>(BuiltinFilters.PrivilegedAccessTypeFilter);

            var sitePermissions = _securityContext.GetSitePermissions(tenantId);
            // Personal spaces and deleted sites are dropped here, so they get no node and their
            // IDs are not sent to the admin or full-control queries.
            var siteInfos = (await _sitesRepository.GetAllSiteInfosAsync(tenantId, sitePermissions, _cancellationToken)).Where(x => x.SiteType != SiteTypeEnum.PersonalSpace && !x.State.IsDeleted()).ToList();

            UserWithPrivilegedAccessViewModel root = new() { Children = new List<TreeListData>() };

            List<TreeListData> roles = new();

            // Global role nodes are added only when the caller has global read access and the
            // GlobalAdmin access type is selected.
            if (_securityContext.GetBasePermissions(tenantId).HasGlobalReadAccess)
            {
                if (privilegedAccessTypeFilter.Contains(PrivilegedAccessTypeEnum.GlobalAdmin))
                {
                    // Passing an empty list fetches user-role rows for the tenant, which are then
                    // bucketed by role ID so that each role becomes one node.
                    var principalsWithRole = (await _principalRepository
                                                .GetUsersRolesAsync(tenantId, new List<int>()))
                                                .GroupBy(x => x.RoleId)
                                                .ToDictionary(x => x.Key, x => x.ToList());

                    foreach (var roleList in principalsWithRole)
                    {
                        if (roleList.Value.Any())
                        {
                            var childList = new List<TreeListData>();
                            foreach (var item in roleList.Value)
                            {
                                childList.Add(_mapper.Map<UserWithPrivilegedAccessViewModel>(item));
                            }

                            // The role node takes its name from the first row of its group, since
                            // all rows in a group share the same RoleId.
                            UserWithPrivilegedAccessViewModel role = new()
                            {
                                Name = roleList.Value[0].RoleName,
                                EntityType = EntityTypeEnum.Principal,
                                PrincipalType = PrincipalTypeEnum.Role,
                                Children = childList.OrderBy(x => x.Name).ToList(),
                            };
                            roles.Add(role);
                        }
                    }
                }
            }
            // Role nodes come first in the root, sorted by name, ahead of the site nodes added at
            // the end.
            root.Children.AddRange(roles.OrderBy(x => x.Name).ToList());

            // Both site-level queries are limited to the filtered site list.
            var siteIds = siteInfos.Select(x => x.DatabaseId).ToList();

            // Each dictionary is keyed by SiteCollectionID and stays empty when its access type is
            // not selected, so the per-site loops below then find nothing.
            var siteAdministrators = privilegedAccessTypeFilter.Contains(PrivilegedAccessTypeEnum.SiteCollectionAdmin)
                ? (await _sitesRepository.GetAdministrators(tenantId, new FilterValue<int>(siteIds), cancellationToken: _cancellationToken)).GroupBy(x => x.SiteCollectionID).ToDictionary(x => x.Key, x => x.ToList())
                : new Dictionary<int, List<SiteCollectionAdministratorInfo>>();

            var principalsWithFullControl = privilegedAccessTypeFilter.Contains(PrivilegedAccessTypeEnum.FullControlPrincipal)
                ? (await _sitesRepository.GetPrincipalsWithFullControlRoleOnSite(tenantId, siteIds, _cancellationToken)).GroupBy(x => x.SiteCollectionID).ToDictionary(x => x.Key, x => x.ToList())
                : new Dictionary<int, List<PrincipalOnSiteInfo>>();

            // No groups to resolve at site level, return root
            if (siteAdministrators.Count.Equals(0))
            {
                // With neither dictionary holding entries, no site nodes are added at all, not
                // even empty ones, and no group lookups are made.
                if (principalsWithFullControl.Count.Equals(0))
                {
                    return root;
                }
            }

            // Collects every non-user principal from both sources into one de-duplicated set, so
            // their members can be fetched in a single call.
            var groupsWithoutOwner = new HashSet<int>(siteAdministrators.Values.SelectMany(x => x).Where(x => x.PrincipalType != PrincipalTypeEnum.User).Select(x => x.PrincipalID));
            groupsWithoutOwner.UnionWith(principalsWithFullControl.Values.SelectMany(x => x).Where(x => x.PrincipalType != PrincipalTypeEnum.User).Select(x => x.PrincipalID));

            // Member rows without a ParentID are dropped, and the rest are keyed by the parent
            // group so resolveGroups can look members up by group ID.
            var groupMemberships = (await _principalRepository.GetGroupMembers(tenantId, parentIDs: groupsWithoutOwner.ToList(), cancellationToken: _cancellationToken, containingPrincipalTypes: PrincipalTypeEnum.AadSecurityGroupWithConnectedSiteType))
                                        .Where(x => x.ParentID.HasValue)
                                        .GroupBy(x => x.ParentID.Value)
                                        .ToDictionary(x => x.Key, x => x.ToList());

            // Groups that are AAD groups with a connected site and whose name ends in "_o" are
            // taken from the member rows and from the site administrators, and their owners are
            // fetched separately. Full-control principals are not scanned here.
            var groupsWithOwner = groupMemberships.Values.SelectMany(x => x).Where(x => x.PrincipalType.IsAadGroupWithConnectedSiteType() && x.Name.EndsWith("_o")).Select(x => x.PrincipalID)
                .Union(siteAdministrators.Values.SelectMany(x => x).Where(x => x.PrincipalType.IsAadGroupWithConnectedSiteType() && x.Name.EndsWith("_o")).Select(x => x.PrincipalID))
                .ToList();

            // Owner rows are keyed by ParentID in the same way as the member lookup.
            var ownersLookup = (await _principalRepository.GetGroupOwners(tenantId, groupsWithOwner, cancellationToken: _cancellationToken, containingPrincipalTypes: PrincipalTypeEnum.AadSecurityGroupWithConnectedSiteType))
                                .Where(x => x.ParentID.HasValue)
                                .GroupBy(x => x.ParentID.Value)
                                .ToDictionary(x => x.Key, x => x.ToList());

            var siteNodes = new List<UserWithPrivilegedAccessViewModel>();

            // Every remaining site gets a node, even one with no privileged users, as long as the
            // early return above was not taken.
            foreach (SiteInfo site in siteInfos)
            {
                var siteNode = new UserWithPrivilegedAccessViewModel { Name = site.SiteName, Url = site.Url, EntityType = EntityTypeEnum.Site, SiteType = site.SiteType, DatabaseId = site.DatabaseId, SiteCollectionId = site.DatabaseId, Privacy = site.Privacy };

                // Add actions to site node
                siteNode.Actions = ActionsHelper.GetActions(siteNode, ReportTypeEnum.UsersWithPrivilegedAccessReport);
                siteNodes.Add(siteNode);

                // Both maps are keyed by principal ID. filteredUsers holds the users shown under
                // the site. groupsNeedingResolution holds the groups still to be expanded into
                // users.
                var filteredUsers = new Dictionary<int, UserWithPrivilegedAccessViewModel>();
                var groupsNeedingResolution = new Dictionary<int, UserWithPrivilegedAccessViewModel>();

                foreach (var a in siteAdministrators.ContainsKey(site.DatabaseId) ? siteAdministrators[site.DatabaseId] : new List<SiteCollectionAdministratorInfo>())
                {
                    // A principal already listed is replaced only by an SCAdmin entry. For
                    // example, a user seen first with another admin type and then as SCAdmin ends
                    // up with the SCAdmin mapping.
                    if (!filteredUsers.ContainsKey(a.PrincipalID) || a.AdminType == AdminTypeEnum.SCAdmin)
                    {
                        if (a.PrincipalType != PrincipalTypeEnum.User)
                        {
                            // The first entry seen for a group is kept, so that group's Role is
                            // what its expanded members will inherit.
                            if (!groupsNeedingResolution.ContainsKey(a.PrincipalID))
                            {
                                groupsNeedingResolution[a.PrincipalID] = _mapper.Map<SiteCollectionAdministratorInfo, UserWithPrivilegedAccessViewModel>(a);
                            }
                        }
                        else
                        {
                            filteredUsers[a.PrincipalID] = _mapper.Map<SiteCollectionAdministratorInfo, UserWithPrivilegedAccessViewModel>(a, opt =>
                            {
                                opt.AfterMap((src, dest) =>
                                {
                                    // Direct administrators are marked with the Site type and
                                    // bound to this site so that their actions are built against
                                    // it.
                                    dest.SiteType = SiteTypeEnum.Site;
                                    dest.SiteCollectionId = siteNode.DatabaseId;
                                    dest.Actions = ActionsHelper.GetActions(dest, siteNode, ReportTypeEnum.UsersWithPrivilegedAccessReport);
                                });
                            });
                        }
                    }
                }

                foreach (var p in principalsWithFullControl.ContainsKey(site.DatabaseId) ? principalsWithFullControl[site.DatabaseId] : new List<PrincipalOnSiteInfo>())
                {
                    // Full-control entries never replace someone already listed as an
                    // administrator, so the admin mapping and its Role win for users who appear in
                    // both.
                    if (!filteredUsers.ContainsKey(p.PrincipalID))
                    {
                        if (p.PrincipalType != PrincipalTypeEnum.User)
                        {
                            if (!groupsNeedingResolution.ContainsKey(p.PrincipalID))
                            {
                                groupsNeedingResolution[p.PrincipalID] = _mapper.Map<PrincipalOnSiteInfo, UserWithPrivilegedAccessViewModel>(p);
                            }
                        }
                        else
                        {
                            filteredUsers[p.PrincipalID] = _mapper.Map<PrincipalOnSiteInfo, UserWithPrivilegedAccessViewModel>(p, opt =>
                            {
                                opt.AfterMap((src, dest) =>
                                {
                                    // Unlike administrators, full-control users keep whatever
                                    // SiteType the mapper gave them.
                                    dest.SiteCollectionId = siteNode.DatabaseId;
                                    dest.Actions = ActionsHelper.GetActions(dest, siteNode, ReportTypeEnum.UsersWithPrivilegedAccessReport);
                                });
                            });
                        }
                    }
                }

                // A fresh resolved-group set is passed for each site, so a group expanded for one
                // site is expanded again for another.
                var ownerGroupMembers = resolveGroups(groupsNeedingResolution, ownersLookup, groupMemberships, siteNode.DatabaseId, new HashSet<int>(), siteNode);

                foreach (var p in ownerGroupMembers)
                {
                    // Users listed directly keep their own entry; a user reached through a group
                    // is added only if they were not already listed.
                    if (!filteredUsers.ContainsKey(p.Key))
                    {
                        filteredUsers.Add(p.Key, p.Value);
                    }
                }

                // Sort key: "Primary Admin" and "Owner" give 0, "Site Admin" gives 1, anything
                // else gives 2, with ties ordered by name. For example, Owner Zoe, Site Admin Amy
                // and another role Bob come out as Zoe, Amy, Bob.
                siteNode.Children = filteredUsers.Values.
                    OrderBy(x => x.Role == "Primary Admin" || x.Role == "Owner" ? 0 : x.Role == "Site Admin" ? 1 : 2).ThenBy(x => x.Name)
                    .Cast<TreeListData>().ToList();
            }

            root.Children.AddRange(siteNodes.OrderBy(x => x.Name));

            return root;
        }

        /// <summary>
        /// Expands groups into users one level per call, recursing on the nested groups it finds.
        /// It returns users keyed by principal ID. resolvedGroups is shared through the whole
        /// recursion, and any group it already holds is not queued again, which stops cycles.
        /// </summary>
        private Dictionary<int, UserWithPrivilegedAccessViewModel> resolveGroups(Dictionary<int, UserWithPrivilegedAccessViewModel> groupsToResolve, Dictionary<int, List<PrincipalWithHierarchyInfo>> ownersLookup, Dictionary<int, List<PrincipalWithHierarchyInfo>> membersLookup, int siteDatabaseId, HashSet<int> resolvedGroups, UserWithPrivilegedAccessViewModel siteNode)
        {
            var nextResolvedGroups = new Dictionary<int, UserWithPrivilegedAccessViewModel>();
            // A null or empty input ends the recursion with an empty result.
            if (groupsToResolve == null || !groupsToResolve.Any())
            {
                return new Dictionary<int, UserWithPrivilegedAccessViewModel>();
            }

            var groupsNeedingResolution = new Dictionary<int, UserWithPrivilegedAccessViewModel>();

            foreach (var group in groupsToResolve.Values)
            {
                // A group is marked as resolved before its members are walked, so a member that
                // points back to it is not queued again.
                resolvedGroups.Add(group.DatabaseId);
                // Lookups use the view model's DatabaseId, while the input dictionary is keyed by
                // principal ID.
                if (membersLookup.ContainsKey(group.DatabaseId))
                {
                    foreach (var m in membersLookup[group.DatabaseId])
                    {
                        // Only users are stored in nextResolvedGroups, so this check stops the
                        // same user being added twice within this call.
                        if (!nextResolvedGroups.ContainsKey(m.PrincipalID))
                        {
                            UserWithPrivilegedAccessViewModel member = _mapper.Map<PrincipalWithHierarchyInfo, UserWithPrivilegedAccessViewModel>(m, opt =>
                            {
                                opt.AfterMap((src, dest) =>
                                {
                                    dest.SiteCollectionId = siteDatabaseId;
                                    // Each member takes the Role of the group it was reached
                                    // through. A nested group also carries that Role down, so if
                                    // group G (Role "Owner") contains group H, which contains user
                                    // U, then U is shown as "Owner".
                                    dest.Role = group.Role;
                                    dest.Actions = ActionsHelper.GetActions(dest, siteNode, ReportTypeEnum.UsersWithPrivilegedAccessReport);
                                });
                            });
                            if (m.PrincipalType != PrincipalTypeEnum.User)
                            {
                                // Nested groups are queued only once per call and only if no
                                // earlier level has resolved them.
                                if (!groupsNeedingResolution.ContainsKey(m.PrincipalID) && !resolvedGroups.Contains(m.PrincipalID))
                                {
                                    groupsNeedingResolution[m.PrincipalID] = member;
                                }
                            }
                            else
                            {
                                // The first group to reach a user in this call decides that user's
                                // Role.
                                nextResolvedGroups.Add(m.PrincipalID, member);
                            }
                        }
                    }
                }

                // Owners are handled exactly like members, except that the entries come from the
                // owner lookup. A user already added as a member is not added again as an owner.
                if (ownersLookup.ContainsKey(group.DatabaseId))
                {
                    foreach (var o in ownersLookup[group.DatabaseId])
                    {
                        if (!nextResolvedGroups.ContainsKey(o.PrincipalID))
                        {
                            UserWithPrivilegedAccessViewModel owner = _mapper.Map<PrincipalWithHierarchyInfo, UserWithPrivilegedAccessViewModel>(o, opt =>
                            {
                                opt.AfterMap((src, dest) =>
                                {
                                    dest.SiteCollectionId = siteDatabaseId;
                                    dest.Role = group.Role;
                                    dest.Actions = ActionsHelper.GetActions(dest, siteNode, ReportTypeEnum.UsersWithPrivilegedAccessReport);
                                });
                            });
                            if (o.PrincipalType != PrincipalTypeEnum.User)
                            {
                                if (!groupsNeedingResolution.ContainsKey(o.PrincipalID) && !resolvedGroups.Contains(o.PrincipalID))
                                {
                                    groupsNeedingResolution[o.PrincipalID] = owner;
                                }
                            }
                            else
                            {
                                nextResolvedGroups.Add(o.PrincipalID, owner);
                            }
                        }
                    }
                }
            }

            // Resolves the next level of nested groups. Users found at shallower levels keep their
            // entries, because deeper results are added only for IDs not yet present.
            foreach (var resolved in resolveGroups(groupsNeedingResolution, ownersLookup, membersLookup, siteDatabaseId, resolvedGroups, siteNode))
            {
                if (!nextResolvedGroups.ContainsKey(resolved.Key))
                {
                    nextResolvedGroups.Add(resolved.Key, resolved.Value);
                }
            }

            return nextResolvedGroups;
        }
    }
}
