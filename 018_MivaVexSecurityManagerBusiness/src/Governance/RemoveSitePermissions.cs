/*
 * Removes a chosen set of principals' access across one SharePoint site collection. It subscribes
 * to a crawler's events and walks down to list-item level. When the root web is reached, it loads
 * the principals and resolves each one to a site user. It then strips their site-group
 * memberships, their site-admin status, and their membership or ownership of the connected unified
 * group. Every web, list or item with unique role assignments then loses those users' direct role
 * assignments, and list items also lose sharing-link access. Each change is made in SharePoint or
 * Graph first, then mirrored in the repositories, and reported through the progress notifier. All
 * later handlers read _usersWithAccess and _actionSuccessfulPerUser, which only the root-web
 * handler fills, so the crawler must raise the root web's subsite event before any list or item
 * event.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.UserActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;
using ClientPrincipal = MivaVex.SecurityManager.Base.Model.ClientPrincipal;

namespace MivaVex.SecurityManager.Business.Governance
{
    public class RemoveSitePermissions
    {
        /// <summary>
        /// Role definition IDs compared against a sharing-link role assignment's bindings to choose
        /// the role value passed when users are removed from a flexible sharing link.
        /// </summary>
        private const int ContributeRoleDefinitionId = 1073741827;
        private const int ReadRoleDefinitionId = 1073741826;

        /// <summary>
        /// Receives one UserAccessChangedEntityDTO per attempted change, plus one summary per
        /// principal when the crawl ends.
        /// </summary>
        private readonly IProgressNotifier _progressNotifier;
        private readonly IClientSiteInitData _siteCollectionInfo;
        private readonly IPrincipalRepository _principalRepository;
        /// <summary>
        /// Database IDs of the principals whose access is removed; ensureAllUsers loads them.
        /// </summary>
        private readonly List<int> _principalDbIds;
        /// <summary>
        /// Starts as true for each loaded principal and is set to false by any failed step, or by a
        /// removal that is refused. The site-collection end handler reads it to build the per-user
        /// summary.
        /// </summary>
        private readonly Dictionary<PrincipalInfo, bool> _actionSuccessfulPerUser = new Dictionary<PrincipalInfo, bool>();
        private readonly int _tenantId;
        private readonly IGraphGroupManager _graphGroupManager;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        /// <summary>
        /// One entry per loaded principal. UserSpPrincipal is null when EnsureUser failed, and
        /// every removal step skips such users, though they still get a summary.
        /// </summary>
        private readonly List<(ClientUser UserSpPrincipal, PrincipalInfo user)> _usersWithAccess = new List<(ClientUser UserSpPrincipal, PrincipalInfo user)>();
        private readonly ISharePointCrawlerFactory _sharePointCrawlerFactory;
        private readonly IPointSecurityContext _pointSecurityContext;
        /// <summary>
        /// Set by any failure during a run and copied to the caller's out parameter; it is reset at
        /// the start of each run.
        /// </summary>
        private bool _hadErrors;

        /// <summary>
        /// Only stores the dependencies; no work is done until StartRemovingUserAccessOnSite is
        /// called.
        /// </summary>
        public RemoveSitePermissions(IPrincipalRepository principalRepository, IClientSiteInitData siteCollectionInfo,
                                      IProgressNotifier progressNotifier, IGraphGroupManager graphGroupManager, 
                                      IUnifiedGroupsRepository unifiedGroupsRepository,
                                      ISharePointObjectsRepository sharePointObjectsRepository, ISystemPrincipalsService systemPrincipalsService,
                                      List<int> principalDbIds, int tenantId, ISharePointCrawlerFactory sharePointCrawlerFactory, IPointSecurityContext pointSecurityContext)
        {
            _principalRepository = principalRepository;
            _progressNotifier = progressNotifier;
            _siteCollectionInfo = siteCollectionInfo;
            _graphGroupManager = graphGroupManager;
            _principalDbIds = principalDbIds;
            _tenantId = tenantId;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _systemPrincipalsService = systemPrincipalsService;
            _sharePointCrawlerFactory = sharePointCrawlerFactory;
            _pointSecurityContext = pointSecurityContext;
        }

        /// <summary>
        /// Runs the whole removal for the site collection held in _siteCollectionInfo and reports
        /// through hadErrors whether any step failed or was refused.
        /// </summary>
        public void StartRemovingUserAccessOnSite(IPointAuthenticationContext pointAuthenticationContext, out bool hadErrors)
        {
            _hadErrors = false;

            // List-item depth is needed so that item-level role assignments and sharing links are
            // reached.
            SharePointCrawler crawler = _sharePointCrawlerFactory.Create(_tenantId, _pointSecurityContext, true);
            crawler.CrawlDepth = CrawlerDepthEnum.ListItemLevel;

            // Handlers must be attached before crawling starts, or their events are missed.
            crawler.SubsiteCrawlingStarted += crawler_SubsiteCrawlingStarted;
            crawler.ListCrawlingStarted += crawler_ListCrawlingStarted;
            crawler.ListItemCrawlingStarted += crawler_ListItemCrawlingStarted;
            crawler.SiteCollectionCrawlingEnded += crawler_SiteCollectionCrawlingEnded;

            crawler.StartCrawlingSiteCollection(_siteCollectionInfo, pointAuthenticationContext);

            // Copied after StartCrawlingSiteCollection returns, so it reflects only failures
            // recorded up to that point.
            hadErrors = this._hadErrors;
        }

        /// <summary>
        /// Sends one SiteCollectionRemoved summary per loaded principal. A principal with any
        /// failed or refused step is marked AccessError, even when the step itself was reported as
        /// Error.
        /// </summary>
        private void crawler_SiteCollectionCrawlingEnded(object sender, SiteCollectionCrawlingEventArgs e)
        {
            foreach (var userData in _actionSuccessfulPerUser)
            {
                var principalInfo = userData.Key;
                var userActionsLoaderDto = new UserAccessChangedEntityDTO(principalInfo.PrincipalID, principalInfo.DisplayName,
                    RemoveAccessActionTypeEnum.SiteCollectionRemoved, e.SiteCollection.RootWeb.Title, e.SiteCollection.ConnectedScDbId);

                // The summary keeps its default status unless a step recorded a failure for this
                // user.
                if (!userData.Value)
                    userActionsLoaderDto.LoadingStepStatus = LoadingStepStatusEnum.AccessError;

                _progressNotifier.OnJobUpdated(userActionsLoaderDto);
            }
        }

        /// <summary>
        /// Takes site-admin rights from each resolved user who holds them and removes the matching
        /// repository record. Users who are not site admins produce no notification.
        /// </summary>
        private void removeFromAdmins(ClientSite site)
        {
            foreach ((ClientUser UserSpPrincipal, PrincipalInfo user) userWithPrincipal in _usersWithAccess.Where(x => x.UserSpPrincipal != null))
            {
                var userSpPrincipal = userWithPrincipal.UserSpPrincipal;
                var user = userWithPrincipal.user;

                if (userSpPrincipal != null)
                {
                    UserAccessChangedEntityDTO userActionsLoaderDto =
                        new UserAccessChangedEntityDTO(user.PrincipalID, user.DisplayName, RemoveAccessActionTypeEnum.RemovedFromSiteAdmin,
                            site.RootWeb.Title, site.ConnectedScDbId);

                    try
                    {
                        // The primary administrator is matched by name and is never removed. If
                        // that user is a site admin, the case falls to the branch below and is
                        // recorded as an AccessError, not performed.
                        if (site.PrimaryAdministrator.Name != userSpPrincipal.Name && userSpPrincipal.IsSiteAdmin)
                        {
                            site.RemoveFromSiteAdministratorGroup(userSpPrincipal.LoginName);
                            // The repository is updated only after the SharePoint call succeeds;
                            // if that call throws, the catch records the failure and the stored
                            // state is left unchanged.
                            _principalRepository.RemoveUserFromSiteAdministratorsAsync(_siteCollectionInfo.ConnectedScDbId, user.PrincipalID).GetAwaiter()
                                .GetResult();
                            _progressNotifier.OnJobUpdated(userActionsLoaderDto);
                        }
                        else if (userSpPrincipal.IsSiteAdmin)
                        {
                            _hadErrors = true;
                            _actionSuccessfulPerUser[user] = false;
                            userActionsLoaderDto.LoadingStepStatus = LoadingStepStatusEnum.AccessError;

                            _progressNotifier.OnJobUpdated(userActionsLoaderDto);
                        }
                    }
                    catch (Exception ex)
                    {
                        _hadErrors = true;
                        _actionSuccessfulPerUser[user] = false;
                        userActionsLoaderDto.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        userActionsLoaderDto.ErrorMessage = ex.Message;
                        _progressNotifier.OnJobUpdated(userActionsLoaderDto);

                        LogManager.WriteException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the users from the Microsoft 365 group connected to the site, both as members
        /// and as owners. Graph is changed first, then the repository.
        /// </summary>
        private void removeFromConnectedGroup(ClientSite site)
        {
            var unifiedGroup = _unifiedGroupsRepository.GetUnifiedGroupByConnectedSiteIdAsync(site.ConnectedScDbId).GetAwaiter().GetResult();

            // A site with no connected unified group has nothing to remove here.
            if (unifiedGroup == null)
                return;

            // Keeps only this group's ID from the group IDs the security context allows. If the
            // context does not allow this group, the membership query gets nothing for it, and no
            // user is removed.
            var userGroupObjectPermissions = _pointSecurityContext.GetGroupPermissions(unifiedGroup.TenantID).IntersectWith(new List<int>() { unifiedGroup.ID });

            // Groups the membership rows by principal ID, so each user's rows can be checked for
            // IsMember and IsOwner.
            var unifiedGroupMemberships = _unifiedGroupsRepository.GetUnifiedGroupMembershipsAsync(_tenantId, userGroupObjectPermissions, CancellationToken.None).Result
                .GroupBy(x => x.PrincipalId)
                .ToDictionary(x => x.Key, x => x.ToList());

            foreach (var userWithPrincipal in _usersWithAccess)
            {
                var user = userWithPrincipal.user;

                // user.Id is the ID passed to Graph, so users without it are skipped even when the
                // repository lists them in the group.
                if (user.Id != null && unifiedGroupMemberships.ContainsKey(user.PrincipalID))
                {
                    // The member and owner removals are separate attempts: a user who is both gets
                    // two actions. A failed member removal does not stop the owner attempt.
                    if (unifiedGroupMemberships[user.PrincipalID].Any(x => x.IsMember))
                    {
                        // These DTOs carry the unified group's ID as the entity ID, not the site's
                        // ID.
                        var userActionsLoaderDto = new UserAccessChangedEntityDTO(user.PrincipalID, user.DisplayName,
                            RemoveAccessActionTypeEnum.RemovedFromMembersGroup,
                            site.RootWeb.Title, unifiedGroup.ID);

                        try
                        {
                            _graphGroupManager.RemoveMember(unifiedGroup.GroupObjectID.ToString(), user.Id).GetAwaiter().GetResult();
                            // MembersPrincipalID.Value throws if it is null. The throw lands in
                            // the catch below, after the Graph removal has already happened.
                            _unifiedGroupsRepository.RemoveGroupMembership(unifiedGroup.MembersPrincipalID.Value, user.PrincipalID).GetAwaiter()
                                .GetResult();

                            _progressNotifier.OnJobUpdated(userActionsLoaderDto);
                        }
                        catch (Exception ex)
                        {
                            _hadErrors = true;
                            _actionSuccessfulPerUser[user] = false;
                            userActionsLoaderDto.LoadingStepStatus = LoadingStepStatusEnum.Error;
                            userActionsLoaderDto.ErrorMessage = ex.Message;
                            _progressNotifier.OnJobUpdated(userActionsLoaderDto);

                            LogManager.WriteException(ex);
                        }

                    }

                    if (unifiedGroupMemberships[user.PrincipalID].Any(x => x.IsOwner))
                    {
                        var userActionsLoaderDto = new UserAccessChangedEntityDTO(user.PrincipalID, user.DisplayName,
                            RemoveAccessActionTypeEnum.RemovedFromOwnersGroup,
                            site.RootWeb.Title, unifiedGroup.ID);

                        try
                        {
                            _graphGroupManager.RemoveOwner(unifiedGroup.GroupObjectID.ToString(), user.Id).GetAwaiter().GetResult();
                            _unifiedGroupsRepository.RemoveGroupOwnership(unifiedGroup.OwnersPrincipalID.Value, user.PrincipalID).GetAwaiter()
                                .GetResult();

                            _progressNotifier.OnJobUpdated(userActionsLoaderDto);
                        }
                        catch (Exception ex)
                        {
                            _hadErrors = true;
                            _actionSuccessfulPerUser[user] = false;
                            userActionsLoaderDto.LoadingStepStatus = LoadingStepStatusEnum.Error;
                            userActionsLoaderDto.ErrorMessage = ex.Message;
                            _progressNotifier.OnJobUpdated(userActionsLoaderDto);

                            LogManager.WriteException(ex);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Webs that inherit permissions are skipped, since they hold no role assignments of their
        /// own. The root web is always processed.
        /// </summary>
        private void crawler_SubsiteCrawlingStarted(object sender, SubsiteCrawlingEventArgs e)
        {
            if (!e.Subsite.IsRootWeb && !e.Subsite.HasUniqueRoleAssignments)
                return;

            // This block must run first in the crawl: ensureAllUsers fills _usersWithAccess, which
            // every later step iterates.
            if (e.Subsite.IsRootWeb)
            {
                ensureAllUsers(e.Subsite);
                removeFromSPGroups(e.Subsite.SiteGroups, e.Subsite.SiteCollection.ConnectedScDbId);
                removeFromAdmins(e.Subsite.SiteCollection);
                removeFromConnectedGroup(e.Subsite.SiteCollection);
            }

            int spObjectId = getSecurableObjectDbId(e.Subsite);

            removePermissions(e.Subsite, spObjectId);
        }

        /// <summary>
        /// Deletes organisation and anonymous sharing links on an item when every member of the
        /// link's group is a user being removed. Links that would also cut off other people are
        /// refused.
        /// </summary>
        private void removeLinks(ClientSecurableObject securableObject, int spObjectId)
        {
            // SharePoint user IDs of the resolved users; they are compared against the link
            // group's member IDs.
            List<int> allUsersToBeDeletedSpIds = _usersWithAccess.Where(x => x.UserSpPrincipal != null)
                .Select(x => x.UserSpPrincipal.ID).ToList();

            foreach (var spPermission in securableObject.RoleAssignments)
            {
                if (spPermission.Member is ClientGroup && _systemPrincipalsService.IsSharingLinksGroup(((ClientGroup)spPermission.Member).LoginName))
                {
                    var linkKind = (spPermission.Member as ClientGroup).GroupSharingLinkKind;

                    // Flexible links are handled per user in removePermissions. Direct and
                    // uninitialized kinds are left alone.
                    if (linkKind == SharingLinkKindEnum.Uninitialized ||
                        linkKind == SharingLinkKindEnum.Direct ||
                        linkKind == SharingLinkKindEnum.Flexible)
                        continue;

                    // Both organisation kinds map to OrganisationLinkDeleted; every other
                    // remaining kind is treated as a public link.
                    var actionType = linkKind == SharingLinkKindEnum.OrganizationEdit ||
                                     linkKind == SharingLinkKindEnum.OrganizationView
                        ? RemoveAccessActionTypeEnum.OrganisationLinkDeleted
                        : RemoveAccessActionTypeEnum.PublicLinkDeleted;

                    // The link action is not tied to one user, so it carries -1 and an empty name
                    // and uses the item's database ID.
                    var userActionsLoaderDto = new UserAccessChangedEntityDTO(-1, "",
                        actionType,
                        securableObject.Title,
                        spObjectId);

                    var groupMemberSpIds = new HashSet<int>((spPermission.Member as ClientGroup).Users.Select(x => x.User.Id));

                    // The link is touched only if at least one target user is among its members;
                    // an empty group is skipped.
                    if (groupMemberSpIds.Any(x => allUsersToBeDeletedSpIds.Contains(x)))
                    {
                        // Example: the group's member IDs are {5, 9} and the target IDs are {5}; 9
                        // is not a target, so the link stays and an AccessError is reported. With
                        // targets {5, 9, 12} the set {5, 9} is a subset, so the link is deleted.
                        if (!groupMemberSpIds.IsSubsetOf(allUsersToBeDeletedSpIds))
                        {
                            userActionsLoaderDto.LoadingStepStatus = LoadingStepStatusEnum.AccessError;
                            _progressNotifier.OnJobUpdated(userActionsLoaderDto);

                            foreach (var failedUser in _usersWithAccess
                                .Where(x => x.UserSpPrincipal != null && groupMemberSpIds.Contains(x.UserSpPrincipal.ID)).Select(x => x.user)
                                .Where(x => x.AccountEnabled != false))
                            {
                                _hadErrors = true;
                                _actionSuccessfulPerUser[failedUser] = false;
                            }
                        }
                        else
                        {
                            try
                            {
                                // The group is removed from the site collection before the
                                // organisation or anonymous link itself. The second argument
                                // chooses the edit or view variant of the link.
                                securableObject.SiteCollection.RemoveGroup(((ClientGroup)spPermission.Member));

                                if (actionType == RemoveAccessActionTypeEnum.OrganisationLinkDeleted)
                                {
                                    securableObject.CurrentWeb.RemoveOrganizationLink(securableObject.AbsoluteUrl, ((ClientGroup)spPermission.Member).GroupSharingLinkKind == SharingLinkKindEnum.OrganizationEdit);
                                }
                                else
                                {
                                    securableObject.CurrentWeb.RemoveAnonymousLink(securableObject.AbsoluteUrl, ((ClientGroup)spPermission.Member).GroupSharingLinkKind == SharingLinkKindEnum.AnonymousEdit);
                                }

                                // The repository copy of the link group is deleted only if a group
                                // with that login name is found for this tenant and site.
                                int? sharePointGroupId =
                                    _principalRepository.GetSharePointGroupIDByName(_tenantId, securableObject.SiteCollection.ConnectedScDbId,
                                        ((ClientGroup)spPermission.Member).LoginName).GetAwaiter().GetResult();

                                if (sharePointGroupId != null)
                                    _principalRepository.DeleteSharePointGroup(sharePointGroupId.Value).GetAwaiter().GetResult();

                                _progressNotifier.OnJobUpdated(userActionsLoaderDto);
                            }
                            catch (Exception ex)
                            {
                                _hadErrors = true;

                                // On failure, every target in the link group is marked failed,
                                // with no AccountEnabled filter.
                                foreach (var failedUser in _usersWithAccess
                                    .Where(x => x.UserSpPrincipal != null && groupMemberSpIds.Contains(x.UserSpPrincipal.ID)).Select(x => x.user))
                                {
                                    _actionSuccessfulPerUser[failedUser] = false;
                                }

                                userActionsLoaderDto.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                userActionsLoaderDto.ErrorMessage = ex.Message;
                                _progressNotifier.OnJobUpdated(userActionsLoaderDto);

                                LogManager.WriteException(ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the principals by _principalDbIds and resolves each one to a user on the root web
        /// by name. A principal that cannot be resolved is kept with a null SharePoint principal,
        /// so it is skipped by the removals but still summarised.
        /// </summary>
        private void ensureAllUsers(ClientWeb web)
        {
            List<PrincipalInfo> allPrincipals = _principalRepository.GetAllPrincipals(_tenantId, _principalDbIds, CancellationToken.None).Result;

            foreach (PrincipalInfo user in allPrincipals)
            {
                // Dictionary.Add throws on a key already present, so each principal may appear
                // only once and this method may run only once per instance.
                _actionSuccessfulPerUser.Add(user, true);

                try
                {
                    var spPrincipal = web.EnsureUser(user.Name);
                    _usersWithAccess.Add((spPrincipal, user));
                }
                catch (Exception ex)
                {
                    _usersWithAccess.Add((null, user));
                    LogManager.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Removes each resolved user from every ordinary site group that contains them.
        /// Sharing-link groups and principals the service marks as ignored are left untouched.
        /// </summary>
        private void removeFromSPGroups(IEnumerable<ClientGroup> siteGroups, int connectedScDbId)
        {
            foreach (var siteGroup in siteGroups)
            {
                if (!_systemPrincipalsService.IsSharingLinksGroup(siteGroup.LoginName) &&
                    !_systemPrincipalsService.ShouldIgnorePrincipal(siteGroup.LoginName))
                {
                    foreach ((ClientUser UserSpPrincipal, PrincipalInfo user) userWithPrincipal in _usersWithAccess)
                    {
                        var userSpPrincipal = userWithPrincipal.UserSpPrincipal;
                        var user = userWithPrincipal.user;

                        if (userSpPrincipal != null)
                        {
                            var userActionsLoaderDto = new UserAccessChangedEntityDTO(user.PrincipalID, user.DisplayName,
                                RemoveAccessActionTypeEnum.RemovedFromSiteGroup, siteGroup.Name, connectedScDbId);

                            try
                            {
                                if (siteGroup.ContainsMember(userSpPrincipal))
                                {
                                    siteGroup.RemoveMember(userSpPrincipal);
                                    // The repository call uses the site ID from
                                    // _siteCollectionInfo, while the DTO uses the connectedScDbId
                                    // argument.
                                    _principalRepository.RemoveMemberFromGroupsAsync(_tenantId, _siteCollectionInfo.ConnectedScDbId,
                                        new List<string>() { siteGroup.Name }, user.PrincipalID, CancellationToken.None).GetAwaiter()
                                        .GetResult();

                                    // A notification is sent only when the user was actually a
                                    // member and was removed.
                                    _progressNotifier.OnJobUpdated(userActionsLoaderDto);
                                }
                            }
                            catch (Exception ex)
                            {
                                _actionSuccessfulPerUser[user] = false;
                                _hadErrors = true;
                                userActionsLoaderDto.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                userActionsLoaderDto.ErrorMessage = ex.Message;
                                _progressNotifier.OnJobUpdated(userActionsLoaderDto);

                                LogManager.WriteException(ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists that inherit permissions are skipped; their access comes from the parent and was
        /// handled there.
        /// </summary>
        private void crawler_ListCrawlingStarted(object sender, ListCrawlingEventArgs e)
        {
            if (!e.List.HasUniqueRoleAssignments)
                return;

            int spObjectId = getSecurableObjectDbId(e.List);

            removePermissions(e.List, spObjectId);
        }

        /// <summary>
        /// Items run removePermissions before removeLinks, so each user's flexible-link membership
        /// is removed before organisation and anonymous link groups are considered.
        /// </summary>
        private void crawler_ListItemCrawlingStarted(object sender, ListItemCrawlingEventArgs e)
        {
            if (!e.ListItem.HasUniqueRoleAssignments)
                return;
            
            int spObjectId = getSecurableObjectDbId(e.ListItem);

            removePermissions(e.ListItem, spObjectId);
            removeLinks(e.ListItem, spObjectId);
        }

        /// <summary>
        /// Maps an object's SharePoint ID and its site collection's database ID to the object's
        /// database ID, which the DTOs use as the entity ID.
        /// </summary>
        private int getSecurableObjectDbId(ClientSecurableObject securableObject)
        {
            return _sharePointObjectsRepository
                .GetSharePointObjectIDBySPGuidConnectedSiteIdAsync(securableObject.SiteCollection.ConnectedScDbId,
                    securableObject.ID).GetAwaiter().GetResult();
        }

        /// <summary>
        /// For each resolved user, removes the user's direct role assignments at this object's
        /// scope, then mirrors that in the repository. For list items it also takes the user out of
        /// flexible sharing links that belong to this item.
        /// </summary>
        private void removePermissions(ClientSecurableObject securableSpObject, int spoObjectID)
        {
            foreach ((ClientUser UserSpPrincipal, PrincipalInfo user) userWithPrincipal in _usersWithAccess)
            {
                var spPrincipal = userWithPrincipal.UserSpPrincipal;
                var user = userWithPrincipal.user;

                if (spPrincipal != null)
                {
                    var userActionsLoaderDto = new UserAccessChangedEntityDTO(user.PrincipalID, user.DisplayName,
                        RemoveAccessActionTypeEnum.RemovedDirectPermissions, securableSpObject.Title, spoObjectID);

                    try
                    {
                        // Only assignments whose member ID equals the user's SharePoint ID count;
                        // access through groups is not touched here.
                        if (securableSpObject.RoleAssignments.Any(x => x.Member.ID == spPrincipal.ID))
                        {
                            securableSpObject.RemoveRoleAssignmentsFromCurrentScopeOnly(spPrincipal);
                            _principalRepository.RemovePrincipalRoleAssignmentsAsync(_siteCollectionInfo.ConnectedScDbId, securableSpObject.ID, user.PrincipalID)
                                .GetAwaiter().GetResult();
                            _progressNotifier.OnJobUpdated(userActionsLoaderDto);
                        }
                    }
                    catch (Exception ex)
                    {
                        _hadErrors = true;
                        _actionSuccessfulPerUser[user] = false;

                        userActionsLoaderDto.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        userActionsLoaderDto.ErrorMessage = ex.Message;
                        _progressNotifier.OnJobUpdated(userActionsLoaderDto);

                        LogManager.WriteException(ex);
                    }

                    // This block is separate from the try above, so a failure on direct
                    // permissions still lets the sharing-link removal run.
                    if (securableSpObject is ClientListItem listItem)
                    {
                        var sharingLinkActionDto = new UserAccessChangedEntityDTO(user.PrincipalID, user.DisplayName,
                            RemoveAccessActionTypeEnum.RemovedFromSharingLink, securableSpObject.Title, spoObjectID);

                        try
                        {
                            foreach (var roleAssignment in securableSpObject.RoleAssignments)
                            {
                                var sharingGroup = roleAssignment.Member as ClientGroup;

                                if (sharingGroup != null && _systemPrincipalsService.IsSharingLinksGroup(sharingGroup.LoginName))
                                {
                                    // Only flexible links are handled per user here; other link
                                    // kinds are left to removeLinks.
                                    if (sharingGroup.GroupSharingLinkKind == SharingLinkKindEnum.Flexible && sharingGroup.ContainsMemberIgnoreErrors(spPrincipal))
                                    {
                                        string sharedItemId = ClientGroup.GetSharedItemIdFromGroupName(sharingGroup.LoginName);

                                        // Acts only when the item ID embedded in the group name
                                        // matches this item. A malformed ID makes Guid.Parse
                                        // throw; the catch then marks the user as failed and stops
                                        // the rest of this item's role assignments for the user.
                                        if (securableSpObject.ID == Guid.Parse(sharedItemId))
                                        {
                                            // Starts at 1. A Contribute binding raises it to 2, a
                                            // Read binding keeps 1, and with neither binding the
                                            // value stays 1.
                                            int linkRole = 1;

                                            if (roleAssignment.RoleDefinitionBindings.Any(rd => rd.ID == ContributeRoleDefinitionId))
                                            {
                                                linkRole = 2;
                                            }
                                            else if (roleAssignment.RoleDefinitionBindings.Any(rd => rd.ID == ReadRoleDefinitionId))
                                            {
                                                linkRole = 1;
                                            }

                                            string shareId = ClientGroup.GetShareIdFromGroupName(sharingGroup.LoginName);
                                            // The user is identified by login name and external
                                            // flag, not by database ID.
                                            securableSpObject.CurrentWeb.RemoveUsersFromSpecificSharingLink(shareId, listItem,
                                                new List<PrincipalInfo>()
                                                {
                                                    new PrincipalInfo() { Name = spPrincipal.LoginName, ExternalUser = spPrincipal.IsExternalUser }
                                                }, linkRole);

                                            // The tenant used in the group lookup comes from the
                                            // stored object record, not from _tenantId.
                                            var sharePointObject = _sharePointObjectsRepository.GetSharePointObjectByIdAsync(spoObjectID, CancellationToken.None)
                                                .GetAwaiter().GetResult();

                                            System.Nullable<int> sharePointGroupId = _principalRepository.GetSharePointGroupIDByName(sharePointObject.TenantID, securableSpObject.SiteCollection.ConnectedScDbId, sharingGroup.LoginName).GetAwaiter().GetResult();

                                            if (sharePointGroupId.HasValue)
                                            {
                                                _unifiedGroupsRepository.RemoveGroupMembership(sharePointGroupId.Value, user.PrincipalID).GetAwaiter().GetResult();
                                            }

                                            // The same DTO object is sent once for each matching
                                            // link, so several flexible links on one item give
                                            // several notifications for one object.
                                            _progressNotifier.OnJobUpdated(sharingLinkActionDto);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _hadErrors = true;
                            _actionSuccessfulPerUser[user] = false;

                            sharingLinkActionDto.LoadingStepStatus = LoadingStepStatusEnum.Error;
                            sharingLinkActionDto.ErrorMessage = ex.Message;
                            _progressNotifier.OnJobUpdated(sharingLinkActionDto);

                            LogManager.WriteException(ex);
                        }
                    }
                }
            }
        }
    }
}
