/*
 * Applies permission, group membership, sharing link, site admin and sharing setting changes to
 * live SharePoint objects and mirrors each successful change in the application's repositories,
 * reporting per-item progress through an IProgressNotifier. Most public operations gather
 * principals, stored objects and client object identities from the repositories, often awaiting
 * several lookups together. They then create a crawler from the factory, attach a handler to its
 * SpObjectCrawlingStarted or SiteCollectionCrawlingStarted event, and start a single-object or
 * site-collection crawl. The handler makes the live change, mostly through PermissionGovernance or
 * site collection calls, then the matching repository write. Handlers share a hadErrors flag and
 * step counters captured from the enclosing method, which choose between Ok and CompleteWithErrors
 * when the job is finished.
 */
using AutoMapper;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Application.DTOs;
using MivaVex.SecurityManager.Base.DataTypes;
using MivaVex.SecurityManager.Base.Dependency;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Permissions;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.DTO.Utilities;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.PrincipalActions;
using MivaVex.SecurityManager.Base.Enums.UserActions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions;
using MivaVex.SecurityManager.Base.Notifier.DTO.SharePointGroupActions;
using MivaVex.SecurityManager.Base.Notifier.DTO.ToProvisionObjectActions;
using MivaVex.SecurityManager.Base.Notifier.DTO.UserActions;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Exceptions.ExceptionCodes;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.Business.Governance.PermissionManagement;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Helpers;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    /// <summary>
    /// Fields are all readonly dependencies. Each job keeps its progress counters and error flag in
    /// locals captured by crawler handlers, so two calls on one instance do not share them.
    /// </summary>
    public class PermissionsService : IPermissionsService
    {
        /// <summary>
        /// Read once from the authentication context given to the constructor, and passed into
        /// every ConnectedSiteCollectionInfo built for a site-collection crawl.
        /// </summary>
        private readonly Guid _tenantGuid;
        private readonly IPointAuthenticationContext _pointAuthenticationContext;
        private readonly IPointSecurityContext _pointSecurityContext;
        private readonly IGraphGroupManager _graphGroupManager;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPrincipalService _principalService;
        private readonly IObjectIdentityService _objectIdentityService;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISiteService _siteService;
        private readonly ISharePointCrawlerFactory _sharePointCrawlerFactory;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IGovernanceService _governanceService;
        private readonly IUnifiedGroupManagerFactory _unifiedGroupManagerFactory;
        private readonly IPointRolesService _pointRolesService;
        private readonly ITenantRepository _tenantRepository;

        public PermissionsService(
            IPointAuthenticationContext pointAuthenticationContext,
            IPointSecurityContext pointSecurityContext,
            IGraphGroupManager graphGroupManager,
            IPrincipalRepository principalRepository,
            IPrincipalService principalService,
            IObjectIdentityService objectIdentityService,
            ISharePointObjectsRepository sharePointObjectsRepository,
            ISiteService siteService,
            ISharePointCrawlerFactory sharePointCrawlerFactory,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            ISitesRepository sitesRepository,
            IGovernanceService governanceService,
            IUnifiedGroupManagerFactory unifiedGroupManagerFactory,
            IPointRolesService pointRolesService,
            ITenantRepository tenantRepository
        )
        {
            // The tenant GUID comes from the authentication context, while the integer tenant ids
            // used by the repositories come from each request DTO.
            _tenantGuid = pointAuthenticationContext.TenantGuid;
            _pointAuthenticationContext = pointAuthenticationContext;
            _pointSecurityContext = pointSecurityContext;
            _graphGroupManager = graphGroupManager;
            _principalRepository = principalRepository;
            _principalService = principalService;
            _objectIdentityService = objectIdentityService;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _siteService = siteService;
            _sharePointCrawlerFactory = sharePointCrawlerFactory;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _sitesRepository = sitesRepository;
            _governanceService = governanceService;
            _unifiedGroupManagerFactory = unifiedGroupManagerFactory;
            _pointRolesService = pointRolesService;
            _tenantRepository = tenantRepository;
        }

        /// <summary>
        /// Applies one add, edit or group action for several principals on one SharePoint object.
        /// The object id and the role ids come only from the first RolePermissionInfo entry; the
        /// other entries contribute just their principal database ids. The crawl and all progress
        /// reporting happen in the private overload called at the end.
        /// </summary>
        public async Task ManagePrincipalPermissions(ManagePrincipalPermissionsDTO managePermissionsInfo, IProgressNotifier progressNotifier)
        {
            var sharePointObjectId = managePermissionsInfo.RolePermissionInfo.FirstOrDefault().SharePointObjectId;

            // The three lookups are started before any await so they run concurrently; their
            // .Result values are read only after WhenAll, when each task has completed.
            var principalDetailsTask = _principalRepository.GetAllPrincipals(managePermissionsInfo.TenantId, managePermissionsInfo.RolePermissionInfo.Select(p => p.DatabaseId).ToList(), default(CancellationToken));
            var sharePointObjectTask = _sharePointObjectsRepository.GetSharePointObjectByIdAsync(sharePointObjectId, default(CancellationToken));
            var objectIdentityTask = _objectIdentityService.CreateClientObjectIdentity(sharePointObjectId);

            await Task.WhenAll(principalDetailsTask, sharePointObjectTask, objectIdentityTask);

            // Roles are looked up for the site the object is connected to and narrowed to the
            // requested ids, so an id not defined there is dropped. Example: PermissionRoleIDs [3,
            // 5] against site roles with SpId 3, 4 and 7 leave only role 3 selected.
            var connectedSiteId = sharePointObjectTask.Result.ConnectedSiteID;
            var selectedPermissionSet = new HashSet<int>(managePermissionsInfo.RolePermissionInfo.FirstOrDefault()?.PermissionRoleIDs);
            var sharePointSitePermissionRolesDtos = (await _siteService.GetSharePointSiteRolesBySiteId(connectedSiteId))
                .Where(perm => selectedPermissionSet.Contains(perm.SpId));

            // The title comes from the stored object record; the identity is what the crawler is
            // later started on.
            var permissionsForManagement = new PrincipalPermissionsInfo()
            {
                ActionType = managePermissionsInfo.ActionType,
                Identity = objectIdentityTask.Result,
                SelectedPermissions = sharePointSitePermissionRolesDtos.ToList(),
                SelectedPrincipals = principalDetailsTask.Result,
                SharePointObjectTitle = sharePointObjectTask.Result.Name
            };

            // Not awaited because the overload is synchronous: it opens the job, starts the crawl
            // and returns when the crawl call returns.
            ManagePrincipalPermissions(managePermissionsInfo.TenantId, permissionsForManagement, progressNotifier);
        }

        /// <summary>
        /// Grants roles or SharePoint group membership to people-picker principals on one object.
        /// Only the EnsuredPrincipals reach the crawl, so picked entries that could not be ensured
        /// get no progress update here. GrantType SpGroup chooses AddUserToSpGroup with
        /// SelectedSpGroups; any other value chooses AddPermission with the selected roles. No
        /// object title is set on the action info.
        /// </summary>
        public async Task GrantAccess(GrantAccessDTO grantAccessDTO, IProgressNotifier progressNotifier)
        {
            var ensurePrincipals = _principalService.EnsurePeoplePickerPrincipals(grantAccessDTO.TenantId, grantAccessDTO.SelectedPrincipals);
            var objectIdentityTask = _objectIdentityService.CreateClientObjectIdentity(grantAccessDTO.SpObjectId);
            var selectedSpGroups = _principalRepository.GetGroupsByPrincipalIds(grantAccessDTO.SelectedSpGroupsPrincipalIds);
            // Assignable roles for the object are later narrowed to SelectedRolesIds. Example:
            // assignable SpIds 1, 2 and 3 with selected [2, 9] give one role, 2.
            var siteRoles = _siteService.GetAssignableSitePermissionRolesForSpObject(grantAccessDTO.SpObjectId);

            await Task.WhenAll(ensurePrincipals, objectIdentityTask, selectedSpGroups, siteRoles);

            var permissionsForManagement = new PrincipalPermissionsInfo()
            {
                ActionType = grantAccessDTO.GrantType == GrantAccessTypeEnum.SpGroup ? ManageUserPermissionsActionEnum.AddUserToSpGroup : ManageUserPermissionsActionEnum.AddPermission,
                SelectedPrincipals = ensurePrincipals.Result.EnsuredPrincipals,
                SelectedPermissions = siteRoles.Result.Where(role => grantAccessDTO.SelectedRolesIds.Any(selected => role.SpId == selected)).ToList(),
                Identity = objectIdentityTask.Result,
                SelectedSpGroups = selectedSpGroups.Result.ToList(),
            };

            ManagePrincipalPermissions(grantAccessDTO.TenantId, permissionsForManagement, progressNotifier);
        }

        /// <summary>
        /// Removes chosen roles from principals across several objects, one crawl per object.
        /// Details are grouped by SpObjectId, so the job total is the number of distinct objects,
        /// not of principals. Example: three entries for object 10 and one for object 12 start a
        /// job of 2, and every update for object 10 carries index 1.
        /// </summary>
        public async Task RemovePrincipalPermissions(RemoveAccessDTO removeAccessDTO, IProgressNotifier progressNotifier)
        {
            var currentStep = 0;
            var spObjectsToRemoveAccess = removeAccessDTO.RemoveAccesDetailsDTO.GroupBy(x => x.SpObjectId);
            progressNotifier.OnJobStarted(new InitialEntityDTO(spObjectsToRemoveAccess.Count()));
            var hadErrors = false;
            foreach (var spObjects in spObjectsToRemoveAccess)
            {
                // index is a fresh local per iteration, so the handler created in this iteration
                // reports this object's step number.
                var index = ++currentStep;
                var principalDetailsTask = _principalRepository.GetAllPrincipals(removeAccessDTO.TenantId, spObjects.Select(x => x.PrincipalId).ToList(), default(CancellationToken));
                var sharePointObjectTask = _sharePointObjectsRepository.GetSharePointObjectByIdAsync(spObjects.Key, default(CancellationToken));
                var objectIdentityTask = _objectIdentityService.CreateClientObjectIdentity(spObjects.Key);

                await Task.WhenAll(principalDetailsTask, sharePointObjectTask, objectIdentityTask);

                var siteId = sharePointObjectTask.Result.ConnectedSiteID;
                // Role ids from every entry of the group are pooled, so each principal of this
                // object has the union removed from its stored assignments. Example: principal A
                // chosen with role 1 and B with role 2 both get roles 1 and 2 removed. The live
                // PermissionGovernance.RemovePermissions call takes only the principal and the
                // object, no role list.
                var selectedPermissionSet = new HashSet<int>(spObjects.SelectMany(x => x.PermissionRoleIds).ToList());
                var sharePointSitePermissionRolesDtos = await _siteService.GetSharePointSiteRolesBySiteId(siteId);
                var sharePointPermissionInfo = sharePointSitePermissionRolesDtos
                    .Where(perm => selectedPermissionSet.Contains(perm.SpId));

                var crawler = _sharePointCrawlerFactory.Create(removeAccessDTO.TenantId, _pointSecurityContext, true);
                // For each principal the handler does the live removal, then the stored one; a
                // failure marks that principal and hadErrors but does not stop the others.
                crawler.SpObjectCrawlingStarted += (object sender, SpObjectCrawlingEventArgs args) =>
                {
                    var isSiteCollectionCrawled = args.SpDocKitSpObject.ID == args.SpDocKitSpObject.SiteCollection.RootWeb.ID;
                    var spObjectId = args.DatabaseId;
                    var spObjectTitle = args.SpDocKitSpObject.Title;
                    // The captured siteId, used above for the role lookup, is overwritten for
                    // reporting: 0 when the crawled object is its collection's root web, otherwise
                    // the collection's connected database id.
                    siteId = isSiteCollectionCrawled ? 0 : args.SpDocKitSpObject.SiteCollection.ConnectedScDbId;
                    var sharePointSite = args.SpDocKitSpObject.SiteCollection.RootWeb.Title;

                    foreach (var principal in principalDetailsTask.Result)
                    {
                        var permissions = new ManagePermissionsDTO(principal.PrincipalID, principal.DisplayName, index, principal.PrincipalType, spObjectId, spObjectTitle, siteId, sharePointSite);

                        try
                        {
                            PermissionGovernance.RemovePermissions(principal, args.SpDocKitSpObject);
                            // DatabaseId.Value requires the identity to carry a stored id. The
                            // repository call is blocked on with GetAwaiter().GetResult() because
                            // the event handler lambda is synchronous and cannot await.
                            _sharePointObjectsRepository.RemoveRoleAssignments(objectIdentityTask.Result.DatabaseId.Value, principal.PrincipalID, sharePointPermissionInfo.ToList().Select(p => p.SpId).ToList()).GetAwaiter().GetResult();
                        }
                        catch (Exception ex)
                        {
                            hadErrors = true;
                            permissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                            permissions.ErrorMessage = ex.Message;
                            LogManager.WriteException(ex, $"An exception occurred while editing principal permissions");
                        }
                        finally
                        {
                            // The finally block sends exactly one update per principal, with Error
                            // status and the exception message when either removal threw.
                            progressNotifier.OnJobUpdated(permissions);
                        }
                    }
                };

                // The LoadSharePointGroups profile scope covers only the crawl call and is
                // disposed when it returns.
                using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadSharePointGroups))
                {
                    crawler.StartCrawlingSingleObject(objectIdentityTask.Result, _pointAuthenticationContext, CrawlerDepthEnum.Principal);
                }
            }

            // CompleteWithErrors is chosen when any principal on any object failed.
            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
        }

        /// <summary>
        /// Removes principals from whole site collections and, for sites whose type is a unified
        /// group, from that group's members and owners. Entries are grouped by SiteCollectionID,
        /// and one crawl of the site's root-web object serves all principals of that site.
        /// </summary>
        public async Task RemoveUserFromSite(RemoveUserFromSiteDTO removeUserFromSiteDTO, IProgressNotifier progressNotifier)
        {
            var currentStep = 0;
            var usersBySites = removeUserFromSiteDTO.RemoveUserFromSiteDetailsDTO.GroupBy(x => x.SiteCollectionID);
            progressNotifier.OnJobStarted(new InitialEntityDTO(usersBySites.Count()));
            var hadErrors = false;
            foreach (var usersBySite in usersBySites)
            {
                var index = ++currentStep;

                // Here the group key is the connected site's database id, used both for the stored
                // removal and the progress entries.
                var siteId = usersBySite.Key;
                var principalDetailsTask = _principalRepository.GetAllPrincipals(removeUserFromSiteDTO.TenantId, usersBySite.Select(x => x.PrincipalId).ToList(), default(CancellationToken));
                var connectedSiteTask = _sitesRepository.GetConnectedSiteCollectionByDbId(siteId, default(CancellationToken));

                await Task.WhenAll(principalDetailsTask, connectedSiteTask);

                // Without a SharePointObjectID there is no root-web object to crawl, so a single
                // error entry with principal id -1 stands for the whole site and the loop moves
                // on.
                if (!connectedSiteTask.Result.SharePointObjectID.HasValue)
                {
                    hadErrors = true;
                    var entityInfo = new UserRemovedEntityDTO(-1, null, RemoveUserActionTypeEnum.PermissionRemove, connectedSiteTask.Result.SiteName, siteId, index)
                    {
                        LoadingStepStatus = LoadingStepStatusEnum.Error,
                        ErrorMessage = $"Unable to determine root web for site with ID: {usersBySite.Key}."
                    };

                    progressNotifier.OnJobUpdated(entityInfo);
                    continue;
                }

                var sharePointObjectId = connectedSiteTask.Result.SharePointObjectID.Value;
                var sharePointObjectTask = _sharePointObjectsRepository.GetSharePointObjectByIdAsync(sharePointObjectId, default(CancellationToken));
                var objectIdentityTask = _objectIdentityService.CreateClientObjectIdentity(sharePointObjectId);

                await Task.WhenAll(sharePointObjectTask, objectIdentityTask);

                // The outer try covers setting up and running the crawl. Per-principal failures
                // are caught inside the handler, so this catch only reports one site-level error,
                // principal id -1, for anything that escapes them.
                var crawler = _sharePointCrawlerFactory.Create(removeUserFromSiteDTO.TenantId, _pointSecurityContext, true);
                try
                {
                    crawler.SpObjectCrawlingStarted += (object sender, SpObjectCrawlingEventArgs args) =>
                    {
                        foreach (var principal in principalDetailsTask.Result)
                        {
                            // Each principal first gets a PermissionRemove entry labelled with the
                            // site; group removals below send separate entries.
                            var permissions = new UserRemovedEntityDTO(principal.PrincipalID, principal.DisplayName, RemoveUserActionTypeEnum.PermissionRemove, connectedSiteTask.Result.SiteName, siteId, index);
                            try
                            {
                                // The live removal from the site collection uses the principal's
                                // login name, while the stored removal uses the database ids.
                                PermissionGovernance.RemoveUserFromSiteCollection(args.SpDocKitSpObject.SiteCollection, principal.Name);
                                _sharePointObjectsRepository.DeleteUserFromSiteAsync(siteId, principal.PrincipalID).GetAwaiter().GetResult();
                            }
                            catch (Exception ex)
                            {
                                hadErrors = true;
                                permissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                permissions.ErrorMessage = ex.Message;
                                LogManager.WriteException(ex, $"An exception occured while removing user from site.");
                            }
                            finally
                            {
                                progressNotifier.OnJobUpdated(permissions);
                            }

                            // This group clean-up runs for every principal even when the site
                            // removal above failed, and the unified group record and memberships
                            // are read again for each principal.
                            if (connectedSiteTask.Result.SiteType.IsUnifiedGroup())
                            {
                                var unifiedGroup = _unifiedGroupsRepository.GetUnifiedGroupByConnectedSiteIdAsync(siteId).GetAwaiter().GetResult();
                                // The set from GetGroupPermissions is intersected with this
                                // group's id, so the membership query covers at most this one
                                // group, and none when the id is not in that set.
                                var userGroupPermissions = _pointSecurityContext.GetGroupPermissions(removeUserFromSiteDTO.TenantId).IntersectWith(new List<int> { unifiedGroup.ID });
                                var membershipInfos = _unifiedGroupsRepository.GetUnifiedGroupMembershipsAsync(unifiedGroup.TenantID, userGroupPermissions, default(CancellationToken)).GetAwaiter().GetResult().ToList();
                                if (membershipInfos.Any(x => x.IsMember && x.PrincipalId == principal.PrincipalID))
                                {
                                    // Member and owner removals report the group's title and id in
                                    // place of the site's.
                                    var memberPermissions = new UserRemovedEntityDTO(principal.PrincipalID, principal.DisplayName, RemoveUserActionTypeEnum.RemovedFromUnifiedGroupMembers, unifiedGroup.Title, unifiedGroup.ID, index);
                                    try
                                    {
                                        // Membership is removed in Graph first, by the group's
                                        // object id and the principal's Id, and then from the
                                        // stored members group when the group has one.
                                        _graphGroupManager.RemoveMember(unifiedGroup.GroupObjectID.ToString(), principal.Id).GetAwaiter().GetResult(); ;
                                        if (unifiedGroup.MembersPrincipalID.HasValue)
                                        {
                                            _unifiedGroupsRepository.RemoveGroupMembership(unifiedGroup.MembersPrincipalID.Value, principal.PrincipalID).GetAwaiter().GetResult();
                                        }
                                    }
                                    catch (NotInGroupException)
                                    {
                                        // NotInGroupException means Graph does not list the
                                        // principal as a member, so only the stored membership is
                                        // dropped to match, and the step is reported without
                                        // error.
                                        if (unifiedGroup.MembersPrincipalID.HasValue)
                                        {
                                            _unifiedGroupsRepository.RemoveGroupMembership(unifiedGroup.MembersPrincipalID.Value, principal.PrincipalID).GetAwaiter().GetResult();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        hadErrors = true;
                                        LogManager.WriteException(ex, $"Failed to remove member from unified group.");
                                        memberPermissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                        memberPermissions.ErrorMessage = ex.Message;
                                    }
                                    finally
                                    {
                                        progressNotifier.OnJobUpdated(memberPermissions);
                                    }
                                }

                                // Owner removal is independent of member removal: a principal that
                                // is both gets two updates, one for each role.
                                if (membershipInfos.Any(x => x.IsOwner && x.PrincipalId == principal.PrincipalID))
                                {
                                    var ownerPermissions = new UserRemovedEntityDTO(principal.PrincipalID, principal.DisplayName, RemoveUserActionTypeEnum.RemovedFromUnifiedGroupOwners, unifiedGroup.Title, unifiedGroup.ID, index);
                                    try
                                    {
                                        _graphGroupManager.RemoveOwner(unifiedGroup.GroupObjectID.ToString(), principal.Id).GetAwaiter().GetResult();
                                        if (unifiedGroup.OwnersPrincipalID.HasValue)
                                        {
                                            _unifiedGroupsRepository.RemoveGroupOwnership(unifiedGroup.OwnersPrincipalID.Value, principal.PrincipalID).GetAwaiter().GetResult();
                                        }
                                    }
                                    catch (NotInGroupException)
                                    {
                                        // As with members, a principal Graph no longer lists as
                                        // owner still has its stored ownership removed.
                                        if (unifiedGroup.OwnersPrincipalID.HasValue)
                                        {
                                            _unifiedGroupsRepository.RemoveGroupOwnership(unifiedGroup.OwnersPrincipalID.Value, principal.PrincipalID).GetAwaiter().GetResult();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        hadErrors = true;
                                        LogManager.WriteException(ex, $"Failed to remove owner from unified group.");
                                        ownerPermissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                        ownerPermissions.ErrorMessage = ex.Message;
                                    }
                                    finally
                                    {
                                        progressNotifier.OnJobUpdated(ownerPermissions);
                                    }
                                }
                            }
                        }
                    };

                    using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadSharePointGroups))
                    {
                        crawler.StartCrawlingSingleObject(objectIdentityTask.Result, _pointAuthenticationContext, CrawlerDepthEnum.Principal);
                    }
                }
                catch (Exception ex)
                {
                    hadErrors = true;
                    LogManager.WriteException(ex, $"Failed to remove from site.");
                    var entityInfo = new UserRemovedEntityDTO(-1, null, RemoveUserActionTypeEnum.PermissionRemove, connectedSiteTask.Result.SiteName, siteId, index)
                    {
                        LoadingStepStatus = LoadingStepStatusEnum.Error,
                        ErrorMessage = ex.Message
                    };

                    progressNotifier.OnJobUpdated(entityInfo);
                }
            }

            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
        }

        /// <summary>
        /// Applies one action for every selected principal to the crawled object and is meant to
        /// run inside a SpObjectCrawlingStarted handler. Each principal's live change through
        /// PermissionGovernance is followed by the matching repository change; a failure for one
        /// principal does not stop the others. Returns !hadErrors, so true when no per-principal
        /// step failed.
        /// </summary>
        public bool ManagePrincipalPermissions(PrincipalPermissionsInfo actionInfo, IProgressNotifier progressNotifier, SpObjectCrawlingEventArgs args)
        {
            var hadErrors = false;
            var isSiteCollectionCrawled = args.SpDocKitSpObject.ID == args.SpDocKitSpObject.SiteCollection.RootWeb.ID;
            var spObjectId = args.DatabaseId;
            var spObjectTitle = args.SpDocKitSpObject.Title;
            // Same rule as in RemovePrincipalPermissions: 0 for a root-web object, otherwise the
            // collection's connected database id; used only in progress entries.
            var siteId = isSiteCollectionCrawled ? 0 : args.SpDocKitSpObject.SiteCollection.ConnectedScDbId;
            var sharePointSiteTitle = args.SpDocKitSpObject.SiteCollection.RootWeb.Title;
            // index stays 0, so every update from this method reports the same step.
            var index = 0;

            try
            {
                foreach (var principal in actionInfo.SelectedPrincipals)
                {
                    // The entry lists what is granted: group display names for AddUserToSpGroup,
                    // role titles for the other actions.
                    var permissions = new ManagePermissionsDTO(principal.PrincipalID, principal.DisplayName, index, principal.PrincipalType, spObjectId, spObjectTitle, siteId, sharePointSiteTitle,
                        actionInfo.ActionType == ManageUserPermissionsActionEnum.AddUserToSpGroup ? actionInfo.SelectedSpGroups.Select(g => g.DisplayName).ToList() : actionInfo.SelectedPermissions.Select(r => r.Title).ToList(),
                        actionInfo.ActionType);

                    try
                    {
                        switch (actionInfo.ActionType)
                        {
                            case ManageUserPermissionsActionEnum.AddPermission:
                                PermissionGovernance.AddPrincipalRoleAssignments(new List<PrincipalInfo> { principal }, args.SpDocKitSpObject, actionInfo.SelectedPermissions);
                                _sharePointObjectsRepository.AddRoleAssigments(actionInfo.Identity.DatabaseId.Value, principal.PrincipalID, actionInfo.SelectedPermissions.Select(p => p.SpId).ToList()).GetAwaiter().GetResult();
                                // Principals of type Item are not added to the site users; every
                                // other type is recorded against the object's database id.
                                if (principal.PrincipalType != PrincipalTypeEnum.Item)
                                {
                                    _sitesRepository.AddPrincipalToSharePointSiteUsers(principal.PrincipalID, actionInfo.Identity.DatabaseId.Value);
                                }
                                break;
                            // EditPermission passes the selected roles to the live and stored edit
                            // calls and, unlike the two add actions, does not record the principal
                            // among site users.
                            case ManageUserPermissionsActionEnum.EditPermission:
                                PermissionGovernance.EditPrincipalRoleAssignments(principal, args.SpDocKitSpObject, actionInfo.SelectedPermissions);
                                _sharePointObjectsRepository.EditRoleAssignments(actionInfo.Identity.DatabaseId.Value, principal.PrincipalID, actionInfo.SelectedPermissions.Select(p => p.SpId).ToList()).GetAwaiter().GetResult();
                                break;
                            // The principal is added live to each selected group by login name and
                            // stored as a member of that group's principal. Because the loop is
                            // inside the same try, a failure on one group skips the remaining
                            // groups for this principal.
                            case ManageUserPermissionsActionEnum.AddUserToSpGroup:
                                foreach (var spGroup in actionInfo.SelectedSpGroups)
                                {
                                    PermissionGovernance.AddUsersToSpGroup(spGroup.LoginName, new List<string>() { principal.Name }, args.SpDocKitSpObject);
                                    _unifiedGroupsRepository.AddGroupMember(spGroup.PrincipalId, principal.PrincipalID);
                                }
                                if (principal.PrincipalType != PrincipalTypeEnum.Item)
                                {
                                    _sitesRepository.AddPrincipalToSharePointSiteUsers(principal.PrincipalID, actionInfo.Identity.DatabaseId.Value);
                                }
                                break;
                        }
                    }
                    catch (Microsoft.SharePoint.Client.ServerException exception) when (exception.ServerErrorCode == ExceptionCodes.SharepointServerExceptionNonExistantUser)
                    {
                        // A ServerException whose ServerErrorCode equals
                        // ExceptionCodes.SharepointServerExceptionNonExistantUser is reported with
                        // a fixed message instead of the server text and, unlike the general case
                        // below, is not logged.
                        hadErrors = true;
                        permissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        permissions.ErrorMessage = "You cannot grant access to users with a blocked sign in.";
                    }
                    catch (Exception ex)
                    {
                        hadErrors = true;
                        permissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        permissions.ErrorMessage = ex.Message;
                        LogManager.WriteException(ex, $"An exception occurred while managing permissions");
                    }
                    finally
                    {
                        progressNotifier.OnJobUpdated(permissions);
                    }
                }

                // The job is finished here, after the last principal, inside the crawl handler,
                // not by the method that started the crawl.
                progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex);
            }
            return !hadErrors;
        }

        /// <summary>
        /// Opens a job sized by the number of principals, then crawls the action's object once at
        /// Principal depth. The handler delegates to the public overload, which posts every update
        /// and closes the job.
        /// </summary>
        void ManagePrincipalPermissions(int tenantId, PrincipalPermissionsInfo actionInfo, IProgressNotifier progressNotifier)
        {
            progressNotifier.OnJobStarted(new InitialEntityDTO(actionInfo.SelectedPrincipals.Count));

            var crawler = _sharePointCrawlerFactory.Create(tenantId, _pointSecurityContext, true);
            crawler.SpObjectCrawlingStarted += (object sender, SpObjectCrawlingEventArgs args) =>
            {
                ManagePrincipalPermissions(actionInfo, progressNotifier, args);
            };

            using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadSharePointGroups))
            {
                crawler.StartCrawlingSingleObject(actionInfo.Identity, _pointAuthenticationContext, CrawlerDepthEnum.Principal);
            }
        }

        /// <summary>
        /// Removes sharing links, grouped by SPObjectID with one crawl per object, and sizes the
        /// job by the number of objects. Each link gets a live removal through PermissionGovernance
        /// and then a stored removal keyed by site, object, link type and associated group id.
        /// Every link produces one update, with Error status when either step threw.
        /// </summary>
        public async Task RemoveSharingLinks(SharingLinksActionDTO sharingLinksDTO, IProgressNotifier progressNotifier)
        {
            var currentStep = 0;
            var spObjectsToRemoveSharingLinks = sharingLinksDTO.SharingLinks.GroupBy(x => x.SPObjectID);
            // A nested call from RemoveSpecificSharingLinkWithNoMembers sets this flag, so the job
            // it belongs to is neither announced nor finished a second time.
            if (!sharingLinksDTO.SkipFirstNotification)
            {
                progressNotifier.OnJobStarted(new InitialEntityDTO(spObjectsToRemoveSharingLinks.Count()));
            }
            var hadErrors = false;
            foreach (var spObjectLinks in spObjectsToRemoveSharingLinks)
            {
                var index = ++currentStep;
                // The stored object supplies the document name and connected site id used in every
                // entry for this object.
                var sharePointObjectTask = _sharePointObjectsRepository.GetSharePointObjectByIdAsync(spObjectLinks.Key, default(CancellationToken));
                var objectIdentityTask = _objectIdentityService.CreateClientObjectIdentity(spObjectLinks.Key);

                await Task.WhenAll(sharePointObjectTask, objectIdentityTask);

                // siteId serves both as the reported site and as the repository key for removing
                // the stored link.
                var siteId = sharePointObjectTask.Result.ConnectedSiteID;
                var documentName = sharePointObjectTask.Result.Name;

                var crawler = _sharePointCrawlerFactory.Create(sharingLinksDTO.TenantId, _pointSecurityContext, true);
                crawler.SpObjectCrawlingStarted += (object sender, SpObjectCrawlingEventArgs args) =>
                {
                    // The root web's title labels the site in every entry for this object.
                    string sharePointSiteTitle = args.SpDocKitSpObject.SiteCollection.RootWeb.Title;

                    foreach (var sharingLink in spObjectLinks)
                    {
                        UserDto associatedMember = null;
                        // A link without an associated group id leaves associatedMember null, so
                        // its entry carries no principal name.
                        if (sharingLink.AssociatedSharePointGroupID != null)
                        {
                            associatedMember = _principalRepository.GetUser(sharingLink.AssociatedSharePointGroupID.Value).GetAwaiter().GetResult();
                        }
                        var permissions = new RemoveSharingLinksDTO(sharingLink.SPObjectID, associatedMember?.DisplayName, index, documentName, siteId, sharePointSiteTitle);
                        try
                        {
                            // The type comes from LinkTypeID when set, otherwise from the
                            // associated group's GroupSharingLinkKindID. Example: LinkTypeID null
                            // and a group with kind id 2 remove a link of kind 2. With neither a
                            // type nor a group, the member access throws inside the try and the
                            // link is reported as an error.
                            var linkType = sharingLink.LinkTypeID ?? (associatedMember.GroupSharingLinkKindID);
                            PermissionGovernance.RemoveSharingLinks(args.SpDocKitSpObject, (SharingLinkKindEnum)linkType, associatedMember);
                            // The stored removal follows only a live removal that did not throw.
                            _sharePointObjectsRepository.RemoveSharingLinkAsync(siteId, spObjectLinks.Key, linkType, sharingLink.AssociatedSharePointGroupID).GetAwaiter().GetResult();
                        }
                        catch (Exception ex)
                        {
                            hadErrors = true;
                            permissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                            permissions.ErrorMessage = ex.Message;
                            LogManager.WriteException(ex, $"An exception occurred while removing shared link from a file.");
                        }
                        finally
                        {
                            progressNotifier.OnJobUpdated(permissions);
                        }
                    }
                };

                using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadSharePointGroups))
                {
                    crawler.StartCrawlingSingleObject(objectIdentityTask.Result, _pointAuthenticationContext, CrawlerDepthEnum.Principal);
                }
            }

            if (!sharingLinksDTO.SkipFirstNotification)
            {
                progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
            }
        }

        /// <summary>
        /// Removes chosen principals from specific-people sharing links, grouping entries by
        /// SPObjectID with one crawl per object. After the live removal, stored memberships are
        /// dropped, and the link itself is removed when its group is left with no members but
        /// itself.
        /// </summary>
        public async Task RemoveUserFromSpecificSharingLink(RemoveUserFromSpecificSharingLinkDTO selectedUsersDto, IProgressNotifier progressNotifier)
        {
            var currentStep = 0;
            var sharingLinks = selectedUsersDto.SharingLinks.GroupBy(x => x.SPObjectID);
            progressNotifier.OnJobStarted(new InitialEntityDTO(sharingLinks.Count()));

            var hadErrors = false;
            foreach (var spObjectLinks in sharingLinks)
            {
                var index = ++currentStep;

                var sharePointObjectTask = _sharePointObjectsRepository.GetSharePointObjectByIdAsync(spObjectLinks.Key, default(CancellationToken));
                var objectIdentityTask = _objectIdentityService.CreateClientObjectIdentity(spObjectLinks.Key);
                var principalsTask = _principalRepository.GetAllPrincipals(selectedUsersDto.TenantId, spObjectLinks.Select(s => s.PrincipalId).ToList(), default(CancellationToken));
                // The link group id is taken from the first entry of each object's group, so all
                // entries for one object are treated as belonging to the same link group.
                var associatedSharePointGroupID = spObjectLinks.First().AssociatedSharePointGroupID;

                await Task.WhenAll(sharePointObjectTask, objectIdentityTask, principalsTask);

                var crawler = _sharePointCrawlerFactory.Create(selectedUsersDto.TenantId, _pointSecurityContext, true);
                crawler.SpObjectCrawlingStarted += (object sender, SpObjectCrawlingEventArgs args) =>
                {
                    // The link group is read as a user record: its DisplayName labels the updates
                    // and its Id keys both the sharing setting lookup and the stored membership
                    // removals.
                    var associatedMember = _principalRepository.GetUser(associatedSharePointGroupID).GetAwaiter().GetResult();
                    var spObjectTitle = args.SpDocKitSpObject.Title;
                    var spObjectSiteCollectionDbId = args.SpDocKitSpObject.SiteCollection.ConnectedScDbId;
                    var sharePointSite = args.SpDocKitSpObject.SiteCollection.RootWeb.Title;

                    // One entry object serves the whole crawled object: it is sent once when the
                    // live removal fails, or, on success, relabelled and sent once per principal.
                    var permissions = new RemoveUserFromLinkDTO(sharePointObjectTask.Result.ID, associatedMember.DisplayName, index, spObjectTitle, spObjectSiteCollectionDbId, sharePointSite);
                    try
                    {
                        var sharingSetting = _principalRepository.GetSpecificSharingLinkSetting(associatedMember.Id).GetAwaiter().GetResult();
                        // All principals are removed from the link in one live call, using the
                        // stored sharing setting for that group.
                        PermissionGovernance.RemoveUsersFromSpecificSharingLink(args.SpDocKitSpObject, associatedMember, principalsTask.Result, sharingSetting);
                    }
                    catch (Exception ex)
                    {
                        hadErrors = true;
                        permissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        permissions.ErrorMessage = ex.Message;
                        progressNotifier.OnJobUpdated(permissions);
                        LogManager.WriteException(ex, $"An exception occurred while removing users from specific sharing link.");
                    }

                    // The stored memberships are removed only when the link removal on this object
                    // succeeded; failures on other objects do not stop it.
                    if (permissions.LoadingStepStatus != LoadingStepStatusEnum.Error)
                    {
                        foreach (var principal in principalsTask.Result)
                        {
                            // The same entry instance is relabelled for each principal before its
                            // update is sent.
                            permissions.PrincipalId = principal.PrincipalID;
                            permissions.PrincipalName = principal.DisplayName;
                            try
                            {
                                _unifiedGroupsRepository.RemoveGroupMembership(associatedMember.Id, principal.PrincipalID).GetAwaiter().GetResult();
                            }
                            catch (Exception ex)
                            {
                                hadErrors = true;
                                permissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                permissions.ErrorMessage = ex.Message;
                                LogManager.WriteException(ex, $"An exception occurred while removing user from specific sharing link (sharepoint group).");
                            }
                            progressNotifier.OnJobUpdated(permissions);
                        }
                    }

                    // This check runs after every object, whether or not the removals succeeded,
                    // and is blocked on because the handler is synchronous; any updates it
                    // produces join this method's job.
                    RemoveSpecificSharingLinkWithNoMembers(selectedUsersDto.TenantId, associatedSharePointGroupID, spObjectLinks.Key, progressNotifier).GetAwaiter().GetResult();
                };

                using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadSharePointGroups))
                {
                    crawler.StartCrawlingSingleObject(objectIdentityTask.Result, _pointAuthenticationContext, CrawlerDepthEnum.Principal);
                }
            }

            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
        }

        /// <summary>
        /// Reads the link group's members, with IsAllSelected filters leaving the other two
        /// criteria open. Any count other than exactly one, including zero, leaves the link in
        /// place. Example: members [40] for group 40 remove the link; members [40, 55] keep it.
        /// </summary>
        private async Task RemoveSpecificSharingLinkWithNoMembers(int tenantId, int associatedSharePointGroupID, int spObjectId, IProgressNotifier progressNotifier)
        {
            var emptyFilter = new FilterValue<int> { IsAllSelected = true };
            var membersOfsSecificSharingLink = await _principalRepository.GetGroupMembers(tenantId, new FilterValue<int>(new int[] { associatedSharePointGroupID }), emptyFilter, emptyFilter, default(CancellationToken));

            //if the only member of group is itself, remove sharing link
            if (membersOfsSecificSharingLink.Count == 1 && membersOfsSecificSharingLink.First().PrincipalID == associatedSharePointGroupID)
            {
                // The removal is described as a single SpecificPeople link on this object, so the
                // stored kind of the group is not consulted.
                await RemoveSharingLinks(
                    new SharingLinksActionDTO
                    {
                        TenantId = tenantId,
                        SharingLinks = new List<SharingLinkActionDTO>()
                        {
                            new SharingLinkActionDTO()
                            {
                                AssociatedSharePointGroupID = associatedSharePointGroupID,
                                LinkTypeID = (int)SharingLinkKindEnum.SpecificPeople,
                                SPObjectID = spObjectId
                            }
                        },
                        SkipFirstNotification = true
                    },
                    progressNotifier);
            }
        }

        /// <summary>
        /// Deletes SharePoint groups from their site collections and then from the repository,
        /// grouped by SiteId with one crawl per site. Sites whose stored record has no
        /// SharePointObjectID are passed over without any update for their groups.
        /// </summary>
        public async Task DeleteSharePointGroupsFromSite(DeleteSharePointGroupsDTO selectedSharePointGroupsDto, IProgressNotifier progressNotifier)
        {
            var sharePointGroupsToDelete = new List<GroupInfo>();
            try
            {
                // If loading fails the error is only logged and the list stays empty, so the job
                // starts and finishes with a total of zero.
                sharePointGroupsToDelete = (await _principalRepository.GetGroupsByPrincipalIds(selectedSharePointGroupsDto.SharePointGroupsToDeleteFromSites)).ToList();
            }
            catch (Exception ex)
            {

                LogManager.WriteException(ex, $"An exception occurred while retrieving SharePoint groups from the database.");
            }

            // The total counts every group loaded, including sharing-link groups that are skipped
            // later.
            var total = sharePointGroupsToDelete.Count;
            var currentStep = 0;
            var sharePointGroupsToDeleteBySites = sharePointGroupsToDelete.GroupBy(x => x.SiteId);
            progressNotifier.OnJobStarted(new InitialEntityDTO(total));
            var hadErrors = false;
            foreach (var sharePointGroupsOnSite in sharePointGroupsToDeleteBySites)
            {
                // Sites are read one by one, each awaited before its crawl starts.
                var siteInfo = await _sitesRepository.GetConnectedSiteCollectionByDbId(sharePointGroupsOnSite.Key, default(CancellationToken));
                if (siteInfo.SharePointObjectID.HasValue)
                {
                    var objectIdentity = await _objectIdentityService.CreateClientObjectIdentity(siteInfo.SharePointObjectID.Value);
                    var crawler = _sharePointCrawlerFactory.Create(selectedSharePointGroupsDto.TenantId, _pointSecurityContext, true);
                    crawler.SpObjectCrawlingStarted += (object sender, SpObjectCrawlingEventArgs args) =>
                    {
                        var siteCollection = args.SpDocKitSpObject.SiteCollection;
                        foreach (var spGroup in sharePointGroupsOnSite)
                        {
                            // currentStep is shared across sites and incremented per group, giving
                            // continuous numbers over the whole job; a skipped sharing-link group
                            // still uses a number.
                            var permissions = new DeleteSharePointGroupDTO(spGroup.PrincipalId, spGroup.DisplayName, ++currentStep, siteInfo.DatabaseId, siteInfo.SiteName);
                            try
                            {
                                // Groups with a GroupSharingLinkKindId are left alone, and
                                // continue jumps past the OnJobUpdated call below, so they produce
                                // no update.
                                if (spGroup.GroupSharingLinkKindId.HasValue)
                                {
                                    continue;
                                }

                                // The group is found by display name in the site collection and
                                // removed live before the stored group is deleted, so a live
                                // failure keeps the stored record.
                                var groupInSite = siteCollection.GetSiteGroup(spGroup.DisplayName, false);
                                siteCollection.RemoveGroup(groupInSite);
                                _principalRepository.DeleteSharePointGroup(spGroup.PrincipalId).GetAwaiter().GetResult();
                            }
                            catch (Exception exception)
                            {
                                permissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                permissions.ErrorMessage = exception.Message;
                                LogManager.WriteException(exception, "An exception occurred while deleting the SharePoint group " + spGroup.DisplayName + ".");
                                hadErrors = true;
                            }
                            progressNotifier.OnJobUpdated(permissions);
                        }
                    };

                    using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadSharePointGroups))
                    {
                        crawler.StartCrawlingSingleObject(objectIdentity, _pointAuthenticationContext, CrawlerDepthEnum.Principal);
                    }
                }
            }

            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
        }

        /// <summary>
        /// Removes principals from SharePoint groups per MemberGroupIdPairs, crawling each affected
        /// site collection once at Logins depth. It returns before any job is started when no
        /// groups or principals load, when every group is a sharing-link group, or when none of the
        /// groups' sites has a SharePointObjectID.
        /// </summary>
        public async Task RemovePrincipalsFromSharePointGroup(ChangeSharePointGroupMembershipActionDTO sharePointGroupMembershipData, IProgressNotifier progressNotifier)
        {
            // Group and principal ids are de-duplicated before loading, since one id can appear in
            // many pairs.
            var sharePointGroupsTask = _principalRepository.GetGroupsByPrincipalIds(sharePointGroupMembershipData.MemberGroupIdPairs.Select(x => x.GroupID).Distinct().ToList());
            var principalsTask = _principalRepository.GetAllPrincipals(sharePointGroupMembershipData.TenantId, sharePointGroupMembershipData.MemberGroupIdPairs.Select(x => x.PrincipalID).Distinct().ToList(), default(CancellationToken));
            await Task.WhenAll(sharePointGroupsTask, principalsTask);

            var sharePointGroups = sharePointGroupsTask.Result;
            var principals = principalsTask.Result;

            if (!sharePointGroups.Any() || !principals.Any())
            {
                return;
            }

            var hadErrors = false;
            // Sharing-link groups are excluded, and the rest are keyed by site so each handler
            // finds its groups by the collection's connected database id.
            var groupsBySites = sharePointGroups.Where(x => !x.GroupSharingLinkKindId.HasValue).GroupBy(x => x.SiteId).ToDictionary(x => x.Key, x => x.ToList());
            if (!groupsBySites.Any())
            {
                return;
            }

            // Only sites with a stored object are crawled; groups on other sites are never
            // visited.
            var sharePointSites = _sitesRepository.GetConnectedSiteCollectionByDbId(groupsBySites.Keys).Where(x => x.SharePointObjectID.HasValue);

            if (!sharePointSites.Any())
            {
                return;
            }

            // principalsById keeps the first record per id. principalsByGroup turns each group's
            // pairs into principal records, so every paired principal id must have loaded, since
            // the indexer throws otherwise. Example: pairs (g1,p1), (g1,p2), (g2,p1) give g1 →
            // [p1, p2] and g2 → [p1].
            var principalsById = principals.GroupBy(x => x.PrincipalID).ToDictionary(x => x.Key, x => x.FirstOrDefault());
            var principalsByGroup = sharePointGroupMembershipData.MemberGroupIdPairs.GroupBy(x => x.GroupID).ToDictionary(x => x.Key, x => x.Select(p => principalsById[p.PrincipalID]).ToList());

            // The total is the number of pairs, but pairs for excluded groups or sites never
            // produce an update.
            progressNotifier.OnJobStarted(new InitialEntityDTO(sharePointGroupMembershipData.MemberGroupIdPairs.Count));
            var currentStep = 0;
            foreach (var site in sharePointSites)
            {
                var crawler = _sharePointCrawlerFactory.Create(sharePointGroupMembershipData.TenantId, _pointSecurityContext, true);
                // Logins depth is set before the handler, which listens to
                // SiteCollectionCrawlingStarted to fit the site-collection crawl started below.
                crawler.CrawlDepth = CrawlerDepthEnum.Logins;
                crawler.SiteCollectionCrawlingStarted += (object sender, SiteCollectionCrawlingEventArgs args) =>
                {
                    // ensuredUsers caches the live user per principal for this site collection.
                    // Example: p1 in g1 and g2 on the same site is ensured once and the result
                    // reused.
                    var ensuredUsers = new Dictionary<int, ClientUser>();
                    var siteCollection = args.SiteCollection;
                    var siteCollectionTitle = siteCollection.RootWeb.Title;
                    foreach (var spGroup in groupsBySites[siteCollection.ConnectedScDbId])
                    {
                        var groupInSite = siteCollection.GetSiteGroup(spGroup.DisplayName, false);
                        foreach (var principal in principalsByGroup[spGroup.PrincipalId])
                        {
                            // currentStep is shared across all sites and advances once per pair
                            // handled.
                            var permissions = new ChangeSharePointGroupMembershipDTO(principal.PrincipalID, principal.DisplayName, ++currentStep, spGroup.DisplayName, siteCollection.ConnectedScDbId, siteCollectionTitle);
                            try
                            {
                                if (!ensuredUsers.ContainsKey(principal.PrincipalID))
                                {
                                    var ensuredUser = siteCollection.RootWeb.EnsureUser(principal.Name);
                                    ensuredUsers.Add(principal.PrincipalID, ensuredUser);
                                }
                                // Only a live member is removed, and only then is the stored
                                // membership dropped; a principal not in the group gets a success
                                // update with no change.
                                if (groupInSite.ContainsMember(ensuredUsers[principal.PrincipalID]))
                                {
                                    groupInSite.RemoveMember(ensuredUsers[principal.PrincipalID]);
                                    _unifiedGroupsRepository.RemoveGroupMembership(spGroup.PrincipalId, principal.PrincipalID).Wait();
                                }
                            }
                            catch (Exception exception)
                            {
                                permissions.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                permissions.ErrorMessage = exception.Message;
                                LogManager.WriteException(exception, "An exception occurred while removing the principal " + principal.DisplayName + " from the SharePoint group " + groupInSite.Name + ".");
                                hadErrors = true;
                            }
                            progressNotifier.OnJobUpdated(permissions);
                        }
                    }
                };

                using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadSharePointGroups))
                {
                    crawler.StartCrawlingSiteCollection(new ConnectedSiteCollectionInfo(site.Url, _tenantGuid, site.DatabaseId, site.SiteType), _pointAuthenticationContext);
                }

            }

            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
        }

        /// <summary>
        /// Adds or removes each ensured principal as a secondary admin of each selected site, per
        /// IsRemoveAction, and returns true when any step had errors. Progress steps count
        /// principal-site pairs, and principals that cannot be ensured or sites where the current
        /// user is not admin advance the counter by whole blocks.
        /// </summary>
        public async Task<bool> AddRemoveAdminsFromSite(AddRemoveAdminsDTO addRemoveData, IProgressNotifier progressNotifier)
        {
            // Example: 2 principals and 3 sites give a total of 6; a null list counts as 0, giving
            // a total of 0.
            var total = (addRemoveData.Principals?.Count() ?? 0) * (addRemoveData.Sites?.Count() ?? 0);
            var changedAdmins = new List<SiteAdminEntry>();
            var hadErrors = false;
            var isRemoveAction = addRemoveData.IsRemoveAction;
            var progress = 0;
            progressNotifier.OnJobStarted(new InitialEntityDTO(total));

            // With nothing to do, the job has been started with a total of 0 and false is returned
            // before any ensuring.
            if (total == 0)
            {
                return false;
            }

            var ensurePrincipals = await _principalService.EnsurePeoplePickerPrincipals(addRemoveData.TenantId, addRemoveData.Principals);
            var sitesToUpdate = _sitesRepository.GetConnectedSiteCollectionByDbId(addRemoveData.Sites);
            // Ensure failures mark the job as having errors, though the ensured principals are
            // still processed.
            hadErrors |= ensurePrincipals.HasPrincipalsThatFailedToEnsure;

            foreach (var principal in ensurePrincipals.PrincipalsThatFailedToEnsure)
            {
                var updateProgress = new AddRemoveAdminsEntityDTO(-1, principal.DisplayName, principal.PrincipalType, -1, null, progress)
                {
                    ErrorReason = AddRemoveAdminFailedActionReasonEnum.CannotBeEnsured,
                    LoadingStepStatus = LoadingStepStatusEnum.Skipped
                };
                // A principal that cannot be ensured reserves one step per site. Example: with 3
                // sites, one failed principal moves progress from 0 to 3.
                progress += addRemoveData.Sites?.Count ?? 1;
                progressNotifier.OnJobUpdated(updateProgress);
            }

            if (!ensurePrincipals.EnsuredPrincipals.Any())
            {
                progressNotifier.OnJobFinished(null, ProgressActionStateEnum.CompleteWithErrors);
                return false;
            }

            // The current user is read once so it can be recognised among the principals on every
            // site.
            var currentUser = _pointSecurityContext.GetUser(addRemoveData.TenantId);

            foreach (var site in sitesToUpdate)
            {
                var crawler = _sharePointCrawlerFactory.Create(addRemoveData.TenantId, _pointSecurityContext, true);
                crawler.CrawlDepth = CrawlerDepthEnum.Logins;
                crawler.SiteCollectionCrawlingStarted += (object sender, SiteCollectionCrawlingEventArgs args) =>
                {
                    var siteCollection = args.SiteCollection;
                    // If the current user is not a site admin of this collection, nothing is
                    // attempted there: the ensured principals' block of steps is skipped, one
                    // error entry is sent for the site, and the handler returns before the
                    // repository write.
                    var isCurrentUserSiteAdmin = siteCollection.IsCurrentUserSiteAdmin();
                    if (!isCurrentUserSiteAdmin)
                    {
                        progress += ensurePrincipals.EnsuredPrincipals.Count;
                        var updateProgress = new AddRemoveAdminsEntityDTO(-1, null, PrincipalTypeEnum.Assigned, siteCollection.ConnectedScDbId, siteCollection.RootWeb.Title, progress)
                        {
                            ErrorReason = AddRemoveAdminFailedActionReasonEnum.NotAdmin,
                            LoadingStepStatus = LoadingStepStatusEnum.Error,
                            ErrorMessage = $"You are not an admin of the site {siteCollection.RootWeb.Title}."
                        };
                        progressNotifier.OnJobUpdated(updateProgress);
                        hadErrors = true;
                        return;
                    }

                    var primaryadminName = PrincipalNameResolver.GetPureLoginNameForUser(siteCollection.PrimaryAdministrator.LoginName);
                    // Existing admins are compared by bare login name, case-insensitively, with
                    // the same normalisation used for the primary admin's name, and matched
                    // against principal.Name.
                    var siteAdmins = new HashSet<string>(args.SiteCollection.RootWeb.SiteAdministrators.Select(sa => PrincipalNameResolver.GetPureLoginNameForUser(sa.LoginName)), StringComparer.InvariantCultureIgnoreCase);

                    // The current user is ordered last, key 1 against 0 for the others, so every
                    // other principal is handled before the current user's own admin status
                    // changes.
                    foreach (var principal in ensurePrincipals.EnsuredPrincipals.OrderBy(admin => admin.PrincipalID != currentUser.Id ? 0 : 1))
                    {
                        // progress++ gives each principal-site pair its own step number.
                        var updateProgress = new AddRemoveAdminsEntityDTO(principal.PrincipalID, principal.DisplayName, principal.PrincipalType, siteCollection.ConnectedScDbId, siteCollection.RootWeb.Title, progress++);
                        var skipBecauseCurrentUserAdd = currentUser.Id == principal.PrincipalID;
                        var userNeedsToBeAdded = !siteAdmins.Contains(principal.Name) && !isRemoveAction;
                        var userNeedsToBeRemoved = siteAdmins.Contains(principal.Name) && isRemoveAction;
                        var changedAdmin = new SiteAdminEntry(siteCollection.ConnectedScDbId, principal.PrincipalID, AdminTypeEnum.Secondary);

                        // A principal already in the wanted state is reported as skipped but still
                        // recorded, so the write below stores or removes its admin record to match
                        // the site; for the current user, AbortAdminCleanup is also set on the
                        // crawler.
                        if (!userNeedsToBeAdded && !userNeedsToBeRemoved)
                        {
                            updateProgress.LoadingStepStatus = LoadingStepStatusEnum.Skipped;
                            progressNotifier.OnJobUpdated(updateProgress);
                            changedAdmins.Add(changedAdmin);
                            if (skipBecauseCurrentUserAdd)
                            {
                                crawler.AbortAdminCleanup = true;
                            }
                            continue;
                        }

                        if (userNeedsToBeAdded)
                        {
                            try
                            {
                                siteCollection.AddToAdministratorGroup(principal.Name);
                                changedAdmins.Add(changedAdmin);
                                progressNotifier.OnJobUpdated(updateProgress);
                                // if owner needs to be changed, current user will be changed afterward, we need to make sure current user is an admin at least to actually change owner
                                if (skipBecauseCurrentUserAdd)
                                {
                                    crawler.AbortAdminCleanup = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                updateProgress.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                updateProgress.ErrorMessage = ex.Message;
                                LogManager.WriteException(ex, "An exception occurred while adding " + principal.DisplayName + " to Site Admins on site " + siteCollection.RootWeb.Title + ".");
                                progressNotifier.OnJobUpdated(updateProgress);
                                hadErrors = true;
                            }
                        }

                        if (userNeedsToBeRemoved)
                        {
                            try
                            {
                                // We can't remove primary admin, but we can update record to as if removed from admins (cause it acctually won't be admin anymore, and user exist in admins users doesnt equal user is admin that was problem)
                                if (principal.Name.Equals(primaryadminName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    updateProgress.LoadingStepStatus = LoadingStepStatusEnum.Skipped;
                                    updateProgress.ErrorReason = AddRemoveAdminFailedActionReasonEnum.FailedToRemovePrimaryAdmin;
                                    progressNotifier.OnJobUpdated(updateProgress);
                                    changedAdmins.Add(changedAdmin);
                                    continue;
                                }
                                // The removal uses the principal's login name and is recorded only
                                // when the live call does not throw.
                                siteCollection.RemoveFromSiteAdministratorGroup(principal.Name);
                                changedAdmins.Add(changedAdmin);
                                progressNotifier.OnJobUpdated(updateProgress);
                            }
                            catch (Exception ex)
                            {
                                updateProgress.LoadingStepStatus = LoadingStepStatusEnum.Error;
                                updateProgress.ErrorMessage = ex.Message;
                                LogManager.WriteException(ex, "An exception occurred while removing " + principal.DisplayName + " from Site Admins on site " + siteCollection.RootWeb.Title + ".");
                                progressNotifier.OnJobUpdated(updateProgress);
                                hadErrors = true;
                            }
                        }
                    }

                    // The stored admin records are written once per site, after every principal
                    // has been processed on it, for the principals whose change held on it.
                    if (isRemoveAction)
                    {
                        _sitesRepository.RemoveSiteAdmins(changedAdmins.Where(x => x.SiteID == args.SiteCollection.ConnectedScDbId), default(CancellationToken)).GetAwaiter().GetResult();
                    }
                    else
                    {
                        _sitesRepository.AddSiteAdmins(changedAdmins.Where(x => x.SiteID == args.SiteCollection.ConnectedScDbId), default(CancellationToken)).GetAwaiter().GetResult();
                    }

                };

                using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadSharePointGroups))
                {
                    crawler.StartCrawlingSiteCollection(new ConnectedSiteCollectionInfo(site.Url, _tenantGuid, site.DatabaseId, site.SiteType), _pointAuthenticationContext);
                }
            }

            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
            // The return value is the error flag itself: true means at least one step failed, the
            // inverse of the public ManagePrincipalPermissions result.
            return hadErrors;
        }

        /// <summary>
        /// Makes one site's primary admin and secondary admins match the request in a single
        /// site-collection crawl, then refreshes governance reviews from the admin lists read
        /// before and after. The stored admins must include a BaseOwner entry, since First throws
        /// otherwise.
        /// </summary>
        public async Task ChangeSiteAdministrators(ChangeAdministratorsDTO changeAdministratorsInfo, IProgressNotifier progressNotifier)
        {
            var total = changeAdministratorsInfo.SiteAdministrators.Count;
            var initialNotifier = new InitialEntityDTO(total);
            progressNotifier.OnJobStarted(initialNotifier);

            var site = await _sitesRepository.GetConnectedSiteCollectionByDbId(changeAdministratorsInfo.SiteDbId, default(CancellationToken));
            var currentAdminsDb = (await _sitesRepository.GetSiteAdmins(new FilterValue<int>(new int[] { (changeAdministratorsInfo.SiteDbId) }))).ToList();
            var currentOwnerDb = currentAdminsDb.First(x => x.AdminType == AdminTypeEnum.BaseOwner);
            // Secondary admins are compared without the current owner, and the requested list
            // drops the new owner by DisplayId, so the owner is handled only through the
            // primary-admin step.
            var currentSiteAdminsDb = currentAdminsDb.Where(x => x.PrincipalID != currentOwnerDb.PrincipalID).ToList();

            var newOwner = changeAdministratorsInfo.PrimaryAdmin;
            var newSiteAdmins = changeAdministratorsInfo.SiteAdministrators.Where(x => !newOwner.DisplayId.Equals(x.DisplayId, StringComparison.InvariantCultureIgnoreCase)).ToList();

            // the first two operation must EnsurePeoplePickerPrincipals, cause you cant set session owner without Site admins, but we want to stop operation if any of them cannot be ensured
            var ensuredPrimaryAdmin = await _principalService.EnsurePeoplePickerPrincipals(changeAdministratorsInfo.TenantId, new List<PeoplePickerPrincipalDTO>() { newOwner });
            var ensuredSiteAdmins = (await _principalService.EnsurePeoplePickerPrincipals(changeAdministratorsInfo.TenantId, newSiteAdmins));
            // On any ensure failure the job ends as CancelledWithErrors with an exception carrying
            // AppResources.PermissionManagement.NotSyncedUsersError, before a crawler is created.
            if (ensuredSiteAdmins.HasPrincipalsThatFailedToEnsure || ensuredPrimaryAdmin.HasPrincipalsThatFailedToEnsure)
            {
                var error = new Exception(AppResources.PermissionManagement.NotSyncedUsersError);
                progressNotifier.OnJobFinished(error, ProgressActionStateEnum.CancelledWithErrors);
                return;
            }
            var currentUser = _pointSecurityContext.GetUser(changeAdministratorsInfo.TenantId);

            SiteAdminsDTO removeCurrentUserInfo = null;
            var addedCurrentUserToAdmins = false;

            // Exactly one principal was passed for the owner and none failed, so the first ensured
            // entry is the new owner.
            var newEnsuredOwner = ensuredPrimaryAdmin.EnsuredPrincipals.First();
            var siteId = site.DatabaseId;

            var currentAdminsSet = new HashSet<int>(currentSiteAdminsDb.Select(y => y.PrincipalID));
            var newAdminsSet = new HashSet<int>(ensuredSiteAdmins.EnsuredPrincipals.Select(y => y.PrincipalID));
            // Set differences on principal ids decide the work. Example: stored secondary admins
            // {5, 6, 9} and ensured new admins {6, 7} give siteAdminsToAdd [7] and
            // siteAdminsToRemove [5, 9].
            var siteAdminsToAdd = ensuredSiteAdmins.EnsuredPrincipals.Where(x => !currentAdminsSet.Contains(x.PrincipalID)).ToList();
            var siteAdminsToRemove = currentSiteAdminsDb.Where(x => !newAdminsSet.Contains(x.PrincipalID)).ToList();
            // If the current user is among those to remove, it is taken out of the list and kept
            // aside, so it is removed only after every other change on the site.
            if (siteAdminsToRemove.Any(admin => admin.PrincipalID == currentUser.Id))
            {
                removeCurrentUserInfo = siteAdminsToRemove.Find(admin => admin.PrincipalID == currentUser.Id);
                siteAdminsToRemove.RemoveAll(admin => admin.PrincipalID == currentUser.Id);
            }

            var hadErrors = false;
            var needToChangeSiteOwner = false;

            var crawler = _sharePointCrawlerFactory.Create(changeAdministratorsInfo.TenantId, _pointSecurityContext, true);
            crawler.CrawlDepth = CrawlerDepthEnum.Logins;
            crawler.SiteCollectionCrawlingStarted += (object sender, SiteCollectionCrawlingEventArgs args) =>
            {
                var siteCollection = args.SiteCollection;

                // Step numbers restart at 0 inside the handler; the owner step uses the current
                // value without incrementing it.
                var currentStep = 0;

                // Repository changes are collected during the live calls and written after them,
                // so only changes that held live reach the stored admin list.
                var adminsToRemoveFromDb = new List<SiteAdminEntry>();
                var adminsToAddToDb = new List<SiteAdminEntry>();

                void removeAction(SiteAdminsDTO admin)
                {
                    var updateProgress = new ChangeSiteAdministratorsDTO(admin.PrincipalID, admin.DisplayName, currentStep++, AdminTypeEnum.Secondary, admin.PrincipalType, siteId, site.SiteName, false);
                    try
                    {
                        siteCollection.RemoveFromSiteAdministratorGroup(admin.Name);
                        adminsToRemoveFromDb.Add(new SiteAdminEntry(siteId, admin.PrincipalID, AdminTypeEnum.Secondary));
                        progressNotifier.OnJobUpdated(updateProgress);
                    }
                    catch (Exception ex)
                    {
                        updateProgress.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        updateProgress.ErrorMessage = ex.Message;
                        LogManager.WriteException(ex, "An exception occurred while removing the principal " + admin.DisplayName + " as Site Admin for site " + site.SiteName + ".");
                        progressNotifier.OnJobUpdated(updateProgress);
                        hadErrors = true;
                    }
                }

                void addAction(PrincipalInfo admin)
                {
                    var updateProgress = new ChangeSiteAdministratorsDTO(admin.PrincipalID, admin.DisplayName, currentStep++, AdminTypeEnum.Secondary, admin.PrincipalType, siteId, site.SiteName, true);
                    try
                    {
                        siteCollection.AddToAdministratorGroup(admin.Name);
                        adminsToAddToDb.Add(new SiteAdminEntry(siteId, admin.PrincipalID, AdminTypeEnum.Secondary));
                        progressNotifier.OnJobUpdated(updateProgress);
                        // if owner needs to be changed, current user will be changed afterward, we need to make sure current user is an admin at least to actually change owner
                        if (currentUser.Id == admin.PrincipalID)
                        {
                            crawler.AbortAdminCleanup = true;
                            addedCurrentUserToAdmins = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        updateProgress.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        updateProgress.ErrorMessage = ex.Message;
                        LogManager.WriteException(ex, "An exception occurred while removing the principal " + admin.DisplayName + " as Site Admin for site " + site.SiteName + ".");
                        progressNotifier.OnJobUpdated(updateProgress);
                        hadErrors = true;
                    }
                }

                // The owner step runs first and only when the owner changes. On success the new
                // owner gets BaseOwner and Secondary entries, the old owner loses only its
                // BaseOwner entry, and needToChangeSiteOwner triggers SetSiteOwner after the lists
                // are written.
                if (currentOwnerDb.PrincipalID != newEnsuredOwner.PrincipalID)
                {
                    var updateProgress = new ChangeSiteAdministratorsDTO(newEnsuredOwner.PrincipalID, newEnsuredOwner.DisplayName, currentStep, AdminTypeEnum.BaseOwner, newEnsuredOwner.PrincipalType, siteId, site.SiteName, true);
                    try
                    {
                        siteCollection.SetPrimaryAdministrator(newEnsuredOwner.Name);
                        adminsToAddToDb.Add(new SiteAdminEntry(siteId, newEnsuredOwner.PrincipalID, AdminTypeEnum.BaseOwner));
                        adminsToAddToDb.Add(new SiteAdminEntry(siteId, newEnsuredOwner.PrincipalID, AdminTypeEnum.Secondary));
                        adminsToRemoveFromDb.Add(new SiteAdminEntry(siteId, currentOwnerDb.PrincipalID, AdminTypeEnum.BaseOwner));

                        progressNotifier.OnJobUpdated(updateProgress);
                        if (currentUser.Id == newEnsuredOwner.PrincipalID)
                        {
                            crawler.AbortAdminCleanup = true;
                            addedCurrentUserToAdmins = true;
                        }
                        needToChangeSiteOwner = true;
                    }
                    catch (Exception ex)
                    {
                        updateProgress.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        updateProgress.ErrorMessage = ex.Message;
                        LogManager.WriteException(ex, "An exception occurred while setting the principal " + newEnsuredOwner.DisplayName + " as Primary Admin for site " + site.SiteName + ".");
                        progressNotifier.OnJobUpdated(updateProgress);
                        hadErrors = true;
                    }
                }

                // Removals run before additions, and the set-aside current user comes last.
                foreach (var admin in siteAdminsToRemove)
                {
                    removeAction(admin);
                }

                foreach (var admin in siteAdminsToAdd)
                {
                    addAction(admin);
                }

                // Here we remove current user from admin list if current user is admin, but should not be added as new admin after we run change admins
                // if addedCurrentUserToAdmins = true, we dont do this, because it will remove admin we just add, and leave list without primary admin
                if (!addedCurrentUserToAdmins && removeCurrentUserInfo != null)
                {
                    removeAction(removeCurrentUserInfo);
                }

                // Example: old owner 5 and new owner 8, with no other changes, remove (5,
                // BaseOwner) and add (8, BaseOwner) and (8, Secondary) before SetSiteOwner stores
                // 8.
                _sitesRepository.RemoveSiteAdmins(adminsToRemoveFromDb, default(CancellationToken)).GetAwaiter().GetResult();
                _sitesRepository.AddSiteAdmins(adminsToAddToDb, default(CancellationToken)).GetAwaiter().GetResult();
                if (needToChangeSiteOwner)
                {
                    _sitesRepository.SetSiteOwner(siteId, newEnsuredOwner.PrincipalID).GetAwaiter().GetResult();
                }
            };
            
            using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadSharePointGroups))
            {
                crawler.StartCrawlingSiteCollection(new ConnectedSiteCollectionInfo(site.Url, _tenantGuid, changeAdministratorsInfo.SiteDbId, site.SiteType), _pointAuthenticationContext);
            }

            // The review update compares the admin list read before the crawl with one read now,
            // so it runs whether or not the live changes succeeded.
            await updateReviews(changeAdministratorsInfo.TenantId, siteId, currentAdminsDb);
            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
        }

        /// <summary>
        /// Sets the external sharing capability of each listed site, one crawl per site, then
        /// stores the new value in one repository call for the sites whose live change succeeded.
        /// sites is indexed by site id for each entry in SiteIds.
        /// </summary>
        public async Task ChangeSiteSharingSettings(ChangeSharingSettingsDTO sharingSettingsInfo, IProgressNotifier progressNotifier)
        {
            var total = sharingSettingsInfo.SiteIds.Count;
            var initialNotifier = new InitialEntityDTO(total);
            progressNotifier.OnJobStarted(initialNotifier);
            var sites = await _sitesRepository.GetBasicSiteInfosByIdAsync(sharingSettingsInfo.TenantId, default(CancellationToken), sharingSettingsInfo.SiteIds);
            var changedSiteIds = new List<int>();
            var hadErrors = false;
            var step = 0;
            foreach (var siteId in sharingSettingsInfo.SiteIds)
            {
                var siteInfo = sites[siteId];
                var updateProgress = new ChangeSharingSettingsEntityDTO(siteId, siteInfo.SiteName, step++, sharingSettingsInfo.NewExternalSharingCapability);
                // This factory call passes false as the last argument, unlike the other
                // operations, and no SharePointClientProfileScope wraps this crawl.
                var crawler = _sharePointCrawlerFactory.Create(sharingSettingsInfo.TenantId, _pointSecurityContext, false);
                crawler.CrawlDepth = CrawlerDepthEnum.Logins;
                crawler.SiteCollectionCrawlingStarted += (object sender, SiteCollectionCrawlingEventArgs args) =>
                {
                    try
                    {
                        args.SiteCollection.SetSiteSharingSettings(sharingSettingsInfo.NewExternalSharingCapability);
                        progressNotifier.OnJobUpdated(updateProgress);
                        // Only successful sites are collected, so a site that failed live keeps
                        // its stored setting.
                        changedSiteIds.Add(siteId);
                    }
                    catch (Exception ex)
                    {
                        updateProgress.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        updateProgress.ErrorMessage = ex.Message;
                        LogManager.WriteException(ex, "An exception occurred while changing sharing settings for " + siteInfo.SiteName + ".");
                        progressNotifier.OnJobUpdated(updateProgress);
                        hadErrors = true;
                    }
                };

                crawler.StartCrawlingSiteCollection(new ConnectedSiteCollectionInfo(siteInfo.Url, _tenantGuid, siteId, siteInfo.SiteType), _pointAuthenticationContext);
            }

            await _sitesRepository.UpdateSiteSharingSettings(changedSiteIds, sharingSettingsInfo.NewExternalSharingCapability, default(CancellationToken));
            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.CompleteWithErrors : ProgressActionStateEnum.Ok);
        }

        /// <summary>
        /// Delegates the whole copy to CopyPermissionsHelper, built from this service's
        /// dependencies; the helper receives the original notifier and an UpdateOnlyNotifier
        /// wrapping it.
        /// </summary>
        public async Task CopyPermissions(CopyPermissionsDTO copyPermissionsDTO, IProgressNotifier progressNotifier)
        {
            var updateProgressNotifier = new UpdateOnlyNotifier(progressNotifier);
            var sharePointCrawlFactory = new CopyPermissionsHelper(_principalRepository, _sitesRepository, _tenantRepository, _unifiedGroupManagerFactory, _sharePointCrawlerFactory, _pointSecurityContext, _pointAuthenticationContext);
            await sharePointCrawlFactory.CopyUserRoleAssignments(copyPermissionsDTO, progressNotifier, updateProgressNotifier);
        }

        /// <summary>
        /// Compares who effectively held admin rights before and after a change, expanding groups
        /// to their Assigned principals, and syncs both governance reviews. Example: effective
        /// admins {1, 2} before and {2, 3} after add 3 to both reviews and remove 1 from both; with
        /// no difference no review call is made.
        /// </summary>
        private async Task updateReviews(int tenantId, int siteId, List<SiteAdminsDTO> currentAdminsDb)
        {
            var newAdminsDb = (await _sitesRepository.GetSiteAdmins(new FilterValue<int>(new int[] { (siteId) }))).ToList();
            var currentMembers = await getMembers(tenantId, currentAdminsDb);
            var newMembers = await getMembers(tenantId, newAdminsDb);
            var membersToAdd = newMembers.Where(m => !currentMembers.Contains(m)).ToList();
            var membersToRemove = currentMembers.Where(m => !newMembers.Contains(m)).ToList();
            // The collaborator roles are looked up even when nothing is added, and are passed only
            // to the permissions review.
            var rolesForCollaboratorReview = _pointRolesService.GetRolesWithAccessForPointCollaborators();

            if (membersToAdd.Any())
            {
                await _governanceService.AddSiteOwnersToActivePermissionsReview(tenantId, siteId, membersToAdd, rolesForCollaboratorReview);
                await _governanceService.AddSiteOwnersToInactiveContentSiteReview(tenantId, siteId, membersToAdd);
            }
            if (membersToRemove.Any())
            {
                await _governanceService.RemoveSiteOwnersFromActivePermissionsReview(tenantId, siteId, membersToRemove);
                await _governanceService.RemoveSiteOwnersFromInactiveContentSiteReview(tenantId, siteId, membersToRemove);
            }
        }

        /// <summary>
        /// Flattens admins into ids of Assigned principals: an Assigned entry yields its own id,
        /// any other type is expanded through its group members, recursively for members that are
        /// not Assigned. Duplicates across branches are removed at the end. Example: group 10 with
        /// members 10, 3 (Assigned) and group 20 holding Assigned 4 gives [3, 4].
        /// </summary>
        private async Task<IEnumerable<int>> getMembers(int tenantId, IEnumerable<SiteAdminsDTO> admins)
        {
            var result = new List<int>();
            foreach (var admin in admins)
            {
                if (admin.PrincipalType == PrincipalTypeEnum.Assigned)
                {
                    result.Add(admin.PrincipalID);
                    continue;
                }

                FilterValue<int> emptyFilter = new FilterValue<int> { IsAllSelected = true };
                FilterValue<int> adminFilter = new FilterValue<int>(new List<int>() { admin.PrincipalID });

                // Each expansion queries the members of one principal, with the other two filters
                // left open.
                var groupMembers = await _principalRepository.GetGroupMembers(tenantId, adminFilter, emptyFilter, emptyFilter, default(CancellationToken), 32);
                foreach (var member in groupMembers)
                {
                    // The group itself appears among its own members and is skipped so it does not
                    // expand into itself.
                    if (member.PrincipalID == admin.PrincipalID)
                    {
                        continue;
                    }

                    if (member.PrincipalType == PrincipalTypeEnum.Assigned)
                    {
                        result.Add(member.PrincipalID);
                        continue;
                    }
                    // A non-Assigned member is wrapped as a one-item admin list so the same method
                    // can expand it.
                    var list = new List<SiteAdminsDTO>() { new SiteAdminsDTO() { PrincipalType = member.PrincipalType, PrincipalID = member.PrincipalID } };
                    var memberNestedPrincipals = await getMembers(tenantId, list);
                    result.AddRange(memberNestedPrincipals);
                }
            }

            return result.Distinct();
        }
    }
}
