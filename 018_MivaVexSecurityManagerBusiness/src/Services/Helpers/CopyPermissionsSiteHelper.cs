/*
 * Copies one user's SharePoint permissions to one or more destination users while a crawler walks
 * site collections, and in transfer mode also removes the source user's access. Initialize stores
 * the inputs and subscribes the private handlers to the crawler's events. When each site
 * collection starts, the handler resets the per-site state, resolves the users on the root web,
 * and copies site-admin rights and SharePoint group memberships. On unified-group sites it also
 * updates the unified groups. The subsite, list and list-item handlers then copy role assignments
 * on objects that have unique permissions, and each SharePoint change is mirrored into the
 * principal or sites repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Permissions;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Governance;
using MivaVex.SecurityManager.Business.Governance.PermissionManagement;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.SPO.Model;
using UserInfo = MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.UserInfo;

namespace MivaVex.SecurityManager.Business.Services.Helpers
{
    /// <summary>
    /// All fields are instance state shared by the event handlers. The user-related fields and the
    /// connected site id are rebuilt each time a site collection starts, so a handler only sees
    /// values for the site collection currently being crawled.
    /// </summary>
    public class CopyPermissionsSiteHelper
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IUnifiedGroupManager _unifiedGroupManager;

        /// <summary>
        /// Unified-group ownerships and memberships for every site collection. updateUnifiedGroups
        /// filters them by the current connected site id.
        /// </summary>
        private IEnumerable<PrincipalUnifiedGroupMembership> _ownership;
        private IEnumerable<PrincipalUnifiedGroupMembership> _membership;
        private CopyPermissionsDTO _copyPermissionsDTO;
        private CancellationToken _cancellationToken;

        /// <summary>
        /// Resolved through EnsureUser on each site collection's root web. While it is null,
        /// copyPermissions does nothing.
        /// </summary>
        private ClientUser _sourceUser;
        /// <summary>
        /// Keyed by destination user name. After resolution it holds only users whose EnsureUser
        /// call returned a client user.
        /// </summary>
        private Dictionary<string, CopyPermissionUserInformation> _destinationUsers;
        /// <summary>
        /// Taken from ShouldTransferPermissions. When true, the source user's access is removed
        /// after it has been copied.
        /// </summary>
        private bool _shouldDeleteSourceUserPermissions;
        /// <summary>
        /// Set by copyPermissions when the object is a web, reset when each subsite starts, and
        /// read when that subsite ends to perform the deferred removal.
        /// </summary>
        private bool _shouldDeleteSourceUserPermissionsOnSubsite;
        private int _sourceUserPrincipalId;
        /// <summary>
        /// Database id of the current site collection, taken from ConnectedScDbId. Every repository
        /// write in this class passes it.
        /// </summary>
        private int _connectedSiteId;
        private string _sourceUserName;
        private List<UserInfo> _destinationUserInfos;

        /// <summary>
        /// Replaced with a new instance at each site collection start. Only SiteId and
        /// IsUnifiedSiteGroup are filled here.
        /// </summary>
        public CopyPermissionsChanges CopyPermissionsChangesPerSite { get; set; }

        public CopyPermissionsSiteHelper(IPrincipalRepository principalRepository, ISitesRepository sitesRepository, IUnifiedGroupManager unifiedGroupManager)
        {
            _principalRepository = principalRepository;
            _sitesRepository = sitesRepository;
            _unifiedGroupManager = unifiedGroupManager;
        }

        /// <summary>
        /// Must run before crawling starts, because nothing is copied until these handlers are
        /// attached. Calling it again on the same crawler subscribes the handlers a second time.
        /// </summary>
        public void Initialize(UserDto sourceUser, List<UserInfo> destinationUserInfos, CopyPermissionsDTO copyPermissionsDTO, 
            IEnumerable<PrincipalUnifiedGroupMembership> ownership, IEnumerable<PrincipalUnifiedGroupMembership> membership, SharePointCrawler crawler, CancellationToken cancellationToken)
        {
            _sourceUserPrincipalId = sourceUser.Id;
            _sourceUserName = sourceUser.Name;
            _destinationUserInfos = destinationUserInfos;
            _copyPermissionsDTO = copyPermissionsDTO;
            _shouldDeleteSourceUserPermissions = copyPermissionsDTO.ShouldTransferPermissions;
            _ownership = ownership;
            _membership = membership;
            _cancellationToken = cancellationToken;

            // List-item depth is required; otherwise crawler_ListItemCrawlingStarted would never
            // fire and item-level permissions would not be copied.
            crawler.CrawlDepth = CrawlerDepthEnum.UpToListItem;

            crawler.SubsiteCrawlingStarted += crawler_SubsiteCrawlingStarted;
            crawler.SubsiteCrawlingEnded += crawler_SubsiteCrawlingEnded;
            crawler.ListCrawlingStarted += crawler_ListCrawlingStarted;
            crawler.ListItemCrawlingStarted += crawler_ListItemCrawlingStarted;
            crawler.SiteCollectionCrawlingStarted += crawler_SiteCollectionCrawlingExecute;
        }

        /// <summary>
        /// Gathers the role definitions bound directly to the source user on this object and grants
        /// them to every destination user. Guest, system and web-only limited access roles are
        /// skipped. For example, if the source holds Contribute plus a role flagged
        /// IsWebOnlyLimitedAccessRole, only Contribute is copied.
        /// </summary>
        private void copyPermissions(ClientSecurableObject securableObject)
        {
            // Resolution failed for this site collection, so there is nothing to copy to or from.
            if (_sourceUser == null || !_destinationUsers.Any())
            {
                return;
            }

            var roleDefinitionCollection = new List<SPDocKitRoleDefinition>();

            foreach (var roleAssignment in securableObject.RoleAssignments)
            {
                // Matches only direct assignments by member ID. Roles that the source gets through
                // a group are handled by copying group membership instead.
                if (roleAssignment.Member.ID == _sourceUser.ID)
                {
                    foreach (var roleDefinition in roleAssignment.RoleDefinitionBindings)
                    {
                        if(!roleDefinition.IsGuestRole && !roleDefinition.IsSystemRole && !roleDefinition.IsWebOnlyLimitedAccessRole)
                        {
                            roleDefinitionCollection.Add(roleDefinition);
                        }
                    }
                }
            }

            // When the source has no copyable role here, its assignment is also left in place,
            // even in transfer mode.
            if(!roleDefinitionCollection.Any())
            {
                return;
            }

            // Any failure while granting roles or writing them to the repository returns before
            // the removal below. This means the source keeps its access whenever copying did not
            // finish.
            try
            {
                foreach (var kvp in _destinationUsers)
                {
                    PermissionGovernance.AddPrincipalRoleAssignments(securableObject, roleDefinitionCollection, kvp.Value.UserClientInfo);

                    // Wait blocks until the repository write completes. A failure surfaces as an
                    // AggregateException and is caught below.
                    _principalRepository.InsertPrincipalRoleAssignmentsAsync(_connectedSiteId, roleDefinitionCollection.Select(x => new UpdateRoleAssignmentsDTO()
                    {
                        PrincipalSharePointID = kvp.Value.UserPointInfo.PrincipalID,
                        RoleSPID = x.ID,
                        SharePointObjectGuid = securableObject.ID,
                    }).ToList(), _cancellationToken).Wait();
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error while adding role assignments", false);
                return;
            }

            if (!_shouldDeleteSourceUserPermissions)
            {
                return;
            }

            // For webs, removal is only flagged here. crawler_SubsiteCrawlingEnded performs it
            // after the subsite's lists and items have been crawled.
            if(securableObject is ClientWeb)
            {
                _shouldDeleteSourceUserPermissionsOnSubsite = true;
                return;
            }

            try
            {
                // Lists and items lose only the source's assignment at this scope. The repository
                // record for the same object and principal is then removed.
                securableObject.RemoveRoleAssignmentsFromCurrentScopeOnly(_sourceUser);
                removeRoleAssignmentsDb(_connectedSiteId, securableObject.ID, _sourceUserPrincipalId).Wait();
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error while removing role assignments", false);
            }

        }

        /// <summary>
        /// Sets shouldCancelCrawling to true when the source user or every destination user fails
        /// to resolve. A null root web returns without cancelling.
        /// </summary>
        private void resolvePrincipalAndCopyGroupMemberships(ClientWeb rootWeb, out bool shouldCancelCrawling, ClientSecurableObject securableObject = null)
        {
            shouldCancelCrawling = false;

            if (rootWeb == null)
            {
                return;
            }

            // Resolved only once per site collection, because the site collection handler sets it
            // back to null.
            if (_sourceUser == null)
            {
                _sourceUser = rootWeb.EnsureUser(_sourceUserName);
            }

            _destinationUsers = new Dictionary<string, CopyPermissionUserInformation>();

            foreach (var destinationUserPointInfo in _destinationUserInfos)
            {
                // A destination whose name equals the source login name is skipped, so the source
                // is never copied onto itself.
                if (destinationUserPointInfo.Name == _sourceUser?.LoginName)
                {
                    continue;
                }

                // Starts as a placeholder and is replaced only if EnsureUser returns a user.
                // Duplicate names collapse into one key.
                _destinationUsers[destinationUserPointInfo.Name] = null;

                var destinationUserClientInfo = rootWeb.EnsureUser(destinationUserPointInfo.Name);

                if (destinationUserClientInfo != null)
                {
                    _destinationUsers[destinationUserPointInfo.Name] = new CopyPermissionUserInformation()
                    {
                        UserClientInfo = destinationUserClientInfo,
                        UserPointInfo = destinationUserPointInfo,
                    };
                }
            }

            // Removes placeholders that stayed null, so later code can read Value without null
            // checks.
            _destinationUsers = _destinationUsers.Where(x => x.Value != null).ToDictionary(x => x.Key, x => x.Value);

            if(_sourceUser == null || !_destinationUsers.Any())
            {
                shouldCancelCrawling = true;
                return;
            }

            // Admin rights are copied only when the source is listed among the site administrators
            // and the site is not a OneDrive site collection.
            if (rootWeb.SiteAdministrators.Any(x => x.LoginName == _sourceUser.LoginName) && !rootWeb.SiteCollection.IsOneDriveSiteCollection)
            {
                try
                {
                    var site = rootWeb.SiteCollection;
                    ClientUser additionalAdmin = null;
                    if (_shouldDeleteSourceUserPermissions)
                    {
                        // Before removing a source that is the primary administrator, the first
                        // destination in dictionary enumeration order becomes the primary. It is
                        // then skipped by the secondary-admin loop.
                        if (site.PrimaryAdministrator.LoginName.Equals(_sourceUser.LoginName))
                        {
                            additionalAdmin = _destinationUsers.FirstOrDefault().Value.UserClientInfo;
                            var additionalAdminPrincipalId = _destinationUsers.FirstOrDefault().Value.UserPointInfo.PrincipalID;
                            site.SetPrimaryAdministrator(additionalAdmin.LoginName);
                            addSiteAdminsDb(additionalAdminPrincipalId, AdminTypeEnum.PrimaryAdmin).Wait();
                        }
                        
                        site.RemoveFromSiteAdministratorGroup(_sourceUser.LoginName);
                        _sitesRepository.RemoveSiteAdmins(new List<SiteAdminEntry>()
                        {
                            new SiteAdminEntry(_connectedSiteId, _sourceUserPrincipalId, AdminTypeEnum.SiteAdmin)
                        }, _cancellationToken).Wait();
                    }

                    // The remaining destinations become secondary admins. Outside transfer mode
                    // additionalAdmin stays null, so every destination is added.
                    foreach (var destinationUserClientInfo in _destinationUsers)
                    {
                        if (destinationUserClientInfo.Value.UserClientInfo.LoginName == additionalAdmin?.LoginName)
                            continue;

                        site.AddToAdministratorGroup(destinationUserClientInfo.Value.UserClientInfo.LoginName);
                        addSiteAdminsDb(destinationUserClientInfo.Value.UserPointInfo.PrincipalID, AdminTypeEnum.SecondaryAdmin).Wait();
                    }
                }
                catch(Exception ex)
                {
                    LogManager.WriteException(ex, "Error while adding/removing site admins", false);
                }
            }

            // Copies membership of every site group that directly contains the source user.
            foreach (var group in rootWeb.SiteGroups)
            {
                if (group.ContainsMemberIgnoreErrors(_sourceUser))
                {
                    // Groups with a sharing-link kind receive no new members. In transfer mode the
                    // source is still removed from them.
                    if (!group.GroupSharingLinkKind.HasValue)
                    {
                        // Adds only destinations not already in the group, compared by login name.
                        // For example, with three destinations and one already a member, two are
                        // added.
                        var destinationUsers = _destinationUsers.Where(x => !group.Users.Any(y => y.LoginName.Equals(x.Value.UserClientInfo.LoginName))).ToArray();

                        if (destinationUsers.Any())
                        {
                            try
                            {
                                PermissionGovernance.AddUsersToSpGroup(group.LoginName, destinationUsers.Select(u => u.Value.UserClientInfo.LoginName), rootWeb);

                                _principalRepository.AddMembersToGroupsAsync(_copyPermissionsDTO.TenantId, _connectedSiteId, destinationUsers.Select(u => new GroupNameMembershipDTO()
                                {
                                    GroupName = group.LoginName,
                                    MemberId = u.Value.UserPointInfo.PrincipalID,
                                }).ToList(), _cancellationToken).Wait();
                            }
                            catch(Exception ex)
                            {
                                LogManager.WriteException(ex, "Error while adding users to SP Group", false);
                                // After a failed add, continue also skips removing the source from
                                // this group, so the source keeps its membership.
                                continue;
                            }
                            
                        }
                    }

                    if (_shouldDeleteSourceUserPermissions)
                    {
                        try
                        {
                            group.RemoveMember(_sourceUser);
                            // The repository removal identifies the group by Name, while the
                            // additions above use LoginName.
                            _principalRepository.RemoveMemberFromGroupsAsync(_copyPermissionsDTO.TenantId, _connectedSiteId, new List<string>() { group.Name }, _sourceUserPrincipalId, _cancellationToken).Wait();
                        }
                        catch(Exception ex)
                        {
                            LogManager.WriteException(ex, "Error while removing user from SP Group", false);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for each site collection. It resets shared state and skips sites where the
        /// current account cannot edit permissions, and also skips OneDrive sites.
        /// </summary>
        private void crawler_SiteCollectionCrawlingExecute(object sender, SiteCollectionCrawlingEventArgs e)
        {
            _sourceUser = null;
            _destinationUsers = new Dictionary<string, CopyPermissionUserInformation>();
            CopyPermissionsChangesPerSite = new CopyPermissionsChanges();
            // The chained assignment stores the database id both in the result object and in
            // _connectedSiteId for later repository calls.
            CopyPermissionsChangesPerSite.SiteId = _connectedSiteId = e.SiteCollection.ConnectedScDbId;
            CopyPermissionsChangesPerSite.IsUnifiedSiteGroup = e.SiteCollection.SiteType.IsUnifiedGroup();

            var siteCollectionPermissionChecker = new SiteCollectionPermissionChecker(e.SiteCollection);

            if (!siteCollectionPermissionChecker.CanCurrentUserEditPermissions())
            {
                e.CancelThisSiteCollectionCrawl = true;
                return;
            }

            if (e.SiteCollection.IsOneDriveSiteCollection)
            {
                e.CancelThisSiteCollectionCrawl = true;
                return;
            }

            var rootWeb = e.SiteCollection.RootWeb;
            bool shouldCancelCrawling;
            resolvePrincipalAndCopyGroupMemberships(rootWeb, out shouldCancelCrawling);

            // Runs even when shouldCancelCrawling is true, because unified-group updates use the
            // DTO's principals rather than the resolved users.
            if (e.SiteCollection.SiteType.IsUnifiedGroup())
            {
                updateUnifiedGroups().Wait();
            }

            e.CancelThisSiteCollectionCrawl = shouldCancelCrawling; // stop crawling if no permission changes can be made
        }

        /// <summary>
        /// The root web is always processed. Other subsites are processed only when they break
        /// inheritance, since inherited permissions are already covered by the parent.
        /// </summary>
        private void crawler_SubsiteCrawlingStarted(object sender, SubsiteCrawlingEventArgs e)
        {
            _shouldDeleteSourceUserPermissionsOnSubsite = false;
            if (e.Subsite.IsRootWeb || e.Subsite.HasUniqueRoleAssignments)
            {
                copyPermissions(e.Subsite);
            }
        }

        /// <summary>
        /// Lists that inherit permissions are skipped, because their parent object has already been
        /// handled.
        /// </summary>
        private void crawler_ListCrawlingStarted(object sender, ListCrawlingEventArgs e)
        {
            if (e.List.HasUniqueRoleAssignments)
            {
                copyPermissions(e.List);
            }
        }

        private void crawler_ListItemCrawlingStarted(object sender, ListItemCrawlingEventArgs e)
        {
            if (e.ListItem.HasUniqueRoleAssignments)
            {
                copyPermissions(e.ListItem);
            }
        }

        /// <summary>
        /// Carries out the web-level removal deferred by copyPermissions. It applies only in
        /// transfer mode and only when that web actually had roles copied.
        /// </summary>
        private void crawler_SubsiteCrawlingEnded(object sender, SubsiteCrawlingEventArgs e)
        {
            if (!_shouldDeleteSourceUserPermissions || !_shouldDeleteSourceUserPermissionsOnSubsite)
            {
                return;
            }

            try
            {
                // Removes by id at the web level, whereas lists and items use the
                // current-scope-only removal.
                e.Subsite.RemoveRoleAssignmentsById(_sourceUser);
                removeRoleAssignmentsDb(_connectedSiteId, e.Subsite.ID, _sourceUserPrincipalId).Wait();
            }
            catch(Exception ex)
            {
                LogManager.WriteException(ex, "Error while removing user from subsite", false);
            }

        }

        /// <summary>
        /// Async wrapper for the repository call. Callers block on it with Wait.
        /// </summary>
        private async Task removeRoleAssignmentsDb(int siteId, Guid spObjectGuid, int principalId)
        {
            await _principalRepository.RemovePrincipalRoleAssignmentsAsync(siteId, spObjectGuid, principalId);
        }

        /// <summary>
        /// Records one admin entry for the current site collection with the given admin type.
        /// </summary>
        private async Task addSiteAdminsDb(int principalId, AdminTypeEnum adminType)
        {
            await _sitesRepository.AddSiteAdmins(new List<SiteAdminEntry>()
            {
                new SiteAdminEntry(_connectedSiteId, principalId, adminType)
            }, _cancellationToken);
        }

        /// <summary>
        /// Adds the copy-to users to this site's unified groups as members where the source is only
        /// a member, and as owners where the source is an owner. For example, with memberships
        /// {A,B} and ownerships {B}: A gets members, B gets owners, and in transfer mode the source
        /// loses ownership of B and membership of A and B.
        /// </summary>
        private async Task updateUnifiedGroups()
        {
            var ownershipsToUpdate = _ownership.Where(x => x.ConnectedSiteCollectionID == _connectedSiteId).Select(x => x.UnifiedGroupID).ToList();
            var membershipsToUpdate = _membership.Where(x => x.ConnectedSiteCollectionID == _connectedSiteId).Select(x => x.UnifiedGroupID).ToList();

            // Only principals of type User from the DTO are used here, not the resolved
            // _destinationUsers, so users that failed EnsureUser are still included.
            var copyToUsers = _copyPermissionsDTO.CopyToPrincipals.Where(c => c.PrincipalType == PrincipalTypeEnum.User).ToList();
            if (copyToUsers.Any())
            {
                var membershipsToUpdateExcludingOwnership = membershipsToUpdate.Where(unifiedGroupId => !ownershipsToUpdate.Contains(unifiedGroupId)).ToList();

                if (membershipsToUpdateExcludingOwnership.Any())
                {
                    await _unifiedGroupManager.AddMembers(new AddMembersDTO()
                    {
                        TenantId = _copyPermissionsDTO.TenantId,
                        Users = copyToUsers,
                        Groups = membershipsToUpdateExcludingOwnership,
                        AddOwners = false,
                    }, null);
                }

                if (ownershipsToUpdate.Any())
                {
                    await _unifiedGroupManager.AddMembers(new AddMembersDTO()
                    {
                        TenantId = _copyPermissionsDTO.TenantId,
                        Users = copyToUsers,
                        Groups = ownershipsToUpdate,
                        AddOwners = true,
                    }, null);
                }
            }


            // The removals below run in transfer mode even when there were no users to add.
            if (!_shouldDeleteSourceUserPermissions)
            {
                return;
            }

            await _unifiedGroupManager.RemoveGroupMembers(new UnifiedGroupMemberDTO()
            {
                TenantId = _copyPermissionsDTO.TenantId,
                Principals = ownershipsToUpdate.Select(unifiedGroupID => new UnifiedGroupUserRole()
                {
                    PrincipalDatabaseId = _sourceUserPrincipalId,
                    RoleType = UnifiedGroupMemberTypeEnum.Owner,
                    GroupDatabaseId = unifiedGroupID,
                }).ToList()
            }, null);

            await _unifiedGroupManager.RemoveGroupMembers(new UnifiedGroupMemberDTO()
            {
                TenantId = _copyPermissionsDTO.TenantId,
                Principals = membershipsToUpdate.Select(unifiedGroupID => new UnifiedGroupUserRole()
                {
                    PrincipalDatabaseId = _sourceUserPrincipalId,
                    RoleType = UnifiedGroupMemberTypeEnum.Member,
                    GroupDatabaseId = unifiedGroupID,
                }).ToList()
            }, null);
        }

    }

    /// <summary>
    /// Pairs a destination's repository record, whose PrincipalID is used for database writes, with
    /// its resolved SharePoint client user, which is used for SharePoint calls.
    /// </summary>
    public class CopyPermissionUserInformation
    {
        public UserInfo UserPointInfo { get; set; }
        public ClientUser UserClientInfo { get; set; }
    }
}
