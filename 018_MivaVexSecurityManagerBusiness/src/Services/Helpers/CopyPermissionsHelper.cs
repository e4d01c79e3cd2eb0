/*
 * Copies, and optionally transfers, one source user's SharePoint permissions and Microsoft 365
 * (unified) group roles to chosen target users and security groups, and reports progress site by
 * site. CopyUserRoleAssignments resolves the source's active sites and group roles, initializes a
 * CopyPermissionsSiteHelper with them and a crawler, then crawls each site.
 * ensureUpdateUnifiedGroups then handles groups whose connected sites were not crawled. Both
 * stages report through jobUpdateInfo and jobUpdateInfoForSecurityGroup, which mutate one shared
 * result object and resend it for every progress event.
 */
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Groups;
using MivaVex.SecurityManager.Base.DTO.Permissions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Governance;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Business.Services.Helpers
{
    /// <summary>
    /// Holds the repositories, contexts and unified group manager for one copy job and passes them
    /// to the per-site helper.
    /// </summary>
    internal class CopyPermissionsHelper
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly ITenantRepository _tenantRepository;

        /// <summary>
        /// Created once in the constructor and used both by the per-site helper and by
        /// ensureUpdateUnifiedGroups, so every group change in a job goes through the same manager
        /// instance.
        /// </summary>
        private readonly IUnifiedGroupManager _unifiedGroupManager;
        private readonly ISharePointCrawlerFactory _sharePointCrawlerFactory;

        private readonly IPointAuthenticationContext _authenticationContext;
        private readonly IPointSecurityContext _pointSecurityContext;

        public CopyPermissionsHelper(
            IPrincipalRepository principalRepository,
            ISitesRepository sitesRepository,
            ITenantRepository tenantRepository,
            IUnifiedGroupManagerFactory unifiedGroupManagerFactory,
            ISharePointCrawlerFactory sharePointCrawlerFactory,
            IPointSecurityContext pointSecurityContext,
            IPointAuthenticationContext authenticationContext)
        {
            _principalRepository = principalRepository;
            _sitesRepository = sitesRepository;
            _tenantRepository = tenantRepository;

            _pointSecurityContext = pointSecurityContext;
            _authenticationContext = authenticationContext;
            _sharePointCrawlerFactory = sharePointCrawlerFactory;
            // The manager is built from the same authentication and security contexts that are
            // later passed to the crawler and to each site crawl.
            _unifiedGroupManager = unifiedGroupManagerFactory.Create(_authenticationContext, _pointSecurityContext);
        }

        /// <summary>
        /// Runs the whole job: it sends OnJobStarted, then site-level progress events, and always
        /// ends with OnJobFinished unless an exception escapes before or after the site loop.
        /// </summary>
        public async Task CopyUserRoleAssignments(CopyPermissionsDTO copyPermissionsDTO, IProgressNotifier progressNotifier, UpdateOnlyNotifier updateOnlyNotifier)
        {
            // Every repository call in this job gets a token that never cancels, so once started
            // the job runs to the end.
            var cancellationToken = CancellationToken.None;

            var sharepointSitesWithUser = await _sitesRepository.GetSharePointSitesWithUser(copyPermissionsDTO.PrincipalId, cancellationToken);
            // Only active sites that are neither OneDrives nor Sway files are crawled; the
            // excluded sites are also left out of the site list given to
            // ensureUpdateUnifiedGroups.
            var sitesWithSourceUserPermissions = sharepointSitesWithUser
                .Where(x => x.SiteType != SiteTypeEnum.OneDrives && x.SiteType != SiteTypeEnum.Swayfiles)
                .Where(x => x.SiteState == SiteStateEnum.Active)
                .ToList();

            var sourcePrincipal = await _principalRepository.GetUser(copyPermissionsDTO.PrincipalId);

            // Guid.Parse throws on a target Id that is not a GUID, and that happens before
            // OnJobStarted is sent.
            var targetPrincipals = await _principalRepository.GetUsersDetailsByUserGuid(copyPermissionsDTO.TenantId,
                copyPermissionsDTO.CopyToPrincipals.Select(x => Guid.Parse(x.Id)).ToList(), cancellationToken);
            var securityGroupUsers = await _principalRepository.GetSecurityGroupsPrincipals(copyPermissionsDTO.TenantId,
                copyPermissionsDTO.CopyToPrincipals.Select(c => Guid.Parse(c.Id)));
            // Combines the directly chosen users with the principals returned for the chosen
            // security groups; Union drops duplicates according to UserInfo's equality.
            targetPrincipals = targetPrincipals.Union(securityGroupUsers);

            // This single result object is reused and mutated for every progress event sent later
            // in the job.
            var copyPermissionsActionResultDTO = new CopyPermissionsResultDTO(sourcePrincipal.Id, sourcePrincipal.DisplayName, 0);
            progressNotifier.OnJobStarted(copyPermissionsActionResultDTO);

            // Both role lists are loaded once here and shared by the site helper and by the
            // unified group step after the site loop.
            var ownerships = await _principalRepository.GetPrincipalUnifiedGroupOwnershipsAsync(copyPermissionsDTO.PrincipalId, cancellationToken);
            var memberships = await _principalRepository.GetPrincipalUnifiedGroupMembershipsAsync(copyPermissionsDTO.PrincipalId, cancellationToken);

            // Crawler
            var crawler = _sharePointCrawlerFactory.Create(copyPermissionsDTO.TenantId, _pointSecurityContext, true);

            var helper = new CopyPermissionsSiteHelper(
                principalRepository: _principalRepository,
                sitesRepository: _sitesRepository,
                unifiedGroupManager: _unifiedGroupManager);

            // Initialize runs before the site loop, so the helper already holds the source, the
            // targets, the group roles and the crawler when the first site is crawled.
            helper.Initialize(
                sourcePrincipal,
                targetPrincipals.ToList(),
                copyPermissionsDTO,
                ownerships,
                memberships,
                crawler,
                cancellationToken);

            // The tenant is read only to supply TenantId for each ConnectedSiteCollectionInfo.
            var tenant = _tenantRepository.GetTenantById(copyPermissionsDTO.TenantId);
            bool hadErrors = false;

            // For example, with three sites and two targets, the loop crawls three times and
            // jobUpdateInfo sends two copy events per site, plus one transfer event per site when
            // ShouldTransferPermissions is set.
            foreach (var site in sitesWithSourceUserPermissions)
            {
                var connectedSitecollectionInfo = new ConnectedSiteCollectionInfo(
                    site.URL,
                    tenant.TenantId,
                    site.SiteId,
                    site.SiteType);
                bool thisSiteHadErrors = false;

                try
                {
                    // A failure here is caught and logged, marks only this site and the whole job
                    // as having errors, and does not stop the loop from moving on to the next
                    // site.
                    crawler.StartCrawlingSiteCollection(connectedSitecollectionInfo, _authenticationContext);
                }
                catch (Exception ex)
                {
                    hadErrors = thisSiteHadErrors = true;
                    LogManager.WriteException(ex, "Error in action copy permission for site : " + connectedSitecollectionInfo.Url);
                }

                // Update the copy transfer progress
                jobUpdateInfo(copyPermissionsDTO.ShouldTransferPermissions, copyPermissionsActionResultDTO, site.SiteId, site.SiteName, targetPrincipals, thisSiteHadErrors, progressNotifier);
            }

            // Unified groups must be copied separately from site permissions
            await ensureUpdateUnifiedGroups(copyPermissionsDTO, ownerships, memberships, sitesWithSourceUserPermissions, copyPermissionsActionResultDTO, targetPrincipals, progressNotifier);

            // Only crawl failures set hadErrors, so errors in the unified group step appear in
            // that site's progress events but not in this final state.
            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.Error : ProgressActionStateEnum.Finished);

        }

        /// <summary>
        /// Handles group roles on sites that the main loop did not crawl: it adds the target users
        /// as members or owners and, when transferring, removes the source user's roles.
        /// </summary>
        private async Task ensureUpdateUnifiedGroups(
            CopyPermissionsDTO copyPermissionsDTO,
            IEnumerable<PrincipalUnifiedGroupMembership> ownerships,
            IEnumerable<PrincipalUnifiedGroupMembership> memberships,
            IEnumerable<SitesWithUserInfo> sitesWithSourceUserPermissions,
            CopyPermissionsResultDTO copyPermissionsActionResultDTO,
            IEnumerable<UserInfo> targetPrincipals,
            IProgressNotifier progressNotifier)
        {
            // Find sites where ownership or membership changes must be made
            var distinctSiteIds = memberships.Where(x => x.ConnectedSiteCollectionID.HasValue).Select(x => x.ConnectedSiteCollectionID.Value)
                .Union(ownerships.Where(x => x.ConnectedSiteCollectionID.HasValue).Select(x => x.ConnectedSiteCollectionID.Value)).Distinct().ToList();

            // A site is handled here only if it is connected to one of the source's groups and is
            // missing from the crawled list, so no site is processed by both stages.
            var siteIdsWithUserPermissions = sitesWithSourceUserPermissions.Select(x => x.SiteId).ToList();
            var siteIdsWithOnlyMembership = distinctSiteIds.Where(x => !siteIdsWithUserPermissions.Contains(x)).ToList();
            // Looks up names and database ids for the group-only sites in one call; each site is
            // later read from this dictionary by its id.
            var siteDict = await _sitesRepository.GetBasicSiteInfosByIdAsync(copyPermissionsDTO.TenantId, CancellationToken.None, siteIdsWithOnlyMembership);

            foreach (var siteIdWithOnlyMembership in siteIdsWithOnlyMembership)
            {
                // Collects the group ids the source belongs to or owns on this particular site.
                var membershipsToUpdate = memberships.Where(x => x.ConnectedSiteCollectionID == siteIdWithOnlyMembership).Select(x => x.UnifiedGroupID).ToList();
                var ownershipsToUpdate = ownerships.Where(x => x.ConnectedSiteCollectionID == siteIdWithOnlyMembership).Select(x => x.UnifiedGroupID).ToList();

                if (membershipsToUpdate.Any() || ownershipsToUpdate.Any())
                {
                    var siteInfo = siteDict[siteIdWithOnlyMembership];
                    bool siteHasErrors = false;

                    try
                    {
                        // Assign new owners/members in this site
                        var copyToUsers = copyPermissionsDTO.CopyToPrincipals.Where(c => c.PrincipalType == PrincipalTypeEnum.User).ToList();

                        if (copyToUsers.Any())
                        {
                            // Groups the source also owns are left out of the member call, since
                            // the owner call handles them: with memberships {A, B} and ownerships
                            // {B}, users join A as members and B as owners.
                            var membersUpdateList = membershipsToUpdate.Where(unifiedGroupId => !ownershipsToUpdate.Contains(unifiedGroupId)).ToList();
                            if (membersUpdateList.Any())
                            {
                                await _unifiedGroupManager.AddMembers(new AddMembersDTO
                                {
                                    TenantId = copyPermissionsDTO.TenantId,
                                    Users = copyToUsers,
                                    Groups = membersUpdateList,
                                    AddOwners = false
                                }, null);
                            }

                            if (ownershipsToUpdate.Any())
                            {
                                await _unifiedGroupManager.AddMembers(new AddMembersDTO
                                {
                                    TenantId = copyPermissionsDTO.TenantId,
                                    Users = copyToUsers,
                                    Groups = ownershipsToUpdate,
                                    AddOwners = true
                                }, null);
                            }
                        }

                        // Update the copy progress
                        var securityGroupPrincipals = targetPrincipals.Where(t => t.PrincipalType == PrincipalTypeEnum.SecurityGroup).ToList();

                        // Security group targets are reported with their own event type before any
                        // removal, and only when at least one such target exists.
                        if (securityGroupPrincipals.Any())
                        {
                            jobUpdateInfoForSecurityGroup(copyPermissionsActionResultDTO, siteInfo.DatabaseId, siteInfo.SiteName, securityGroupPrincipals, progressNotifier);
                        }

                        // Removal runs only after every add on this site has completed, so if an
                        // add throws, the source keeps its roles on this site.
                        if (copyPermissionsDTO.ShouldTransferPermissions)
                        {
                            // Remove source user memberships from unified group in this site
                            // Ownerships are removed before memberships
                            if (ownershipsToUpdate.Any())
                            {
                                await _unifiedGroupManager.RemoveGroupMembers(new UnifiedGroupMemberDTO
                                {
                                    TenantId = copyPermissionsDTO.TenantId,
                                    Principals = ownershipsToUpdate.Select(x => new UnifiedGroupUserRole
                                    {
                                        PrincipalDatabaseId = copyPermissionsDTO.PrincipalId,
                                        RoleType = UnifiedGroupMemberTypeEnum.Owner,
                                        GroupDatabaseId = x
                                    }).ToList()
                                }, null);
                            }

                            // Member roles are removed for every group in the membership list,
                            // including groups whose owner role was just removed.
                            if (membershipsToUpdate.Any())
                            {
                                await _unifiedGroupManager.RemoveGroupMembers(new UnifiedGroupMemberDTO
                                {
                                    TenantId = copyPermissionsDTO.TenantId,
                                    Principals = membershipsToUpdate.Select(x => new UnifiedGroupUserRole
                                    {
                                        PrincipalDatabaseId = copyPermissionsDTO.PrincipalId,
                                        RoleType = UnifiedGroupMemberTypeEnum.Member,
                                        GroupDatabaseId = x
                                    }).ToList()
                                }, null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and stops further group changes on this site, but
                        // the loop continues with the next group-only site.
                        siteHasErrors = true;
                        LogManager.WriteException(ex, "Error while copying group memberships.", false);
                    }

                    // Reports this site with the full target list, which includes security group
                    // principals, even though only User targets were added to groups.
                    jobUpdateInfo(copyPermissionsDTO.ShouldTransferPermissions, copyPermissionsActionResultDTO, siteInfo.DatabaseId, siteInfo.SiteName, targetPrincipals, siteHasErrors, progressNotifier);
                }
            }
        }

        /// <summary>
        /// Sends one CopyPermissions event per target, then one TransferPermissions event when
        /// transferring; with no targets, only the transfer event (if any) is sent.
        /// </summary>
        private void jobUpdateInfo(bool shouldTransfer, CopyPermissionsResultDTO copyPermissionsActionResultDTO, int siteId, string siteName, IEnumerable<UserInfo> userInfos, bool hadErrors, IProgressNotifier progressNotifier)
        {
            // Clears the security group flag that jobUpdateInfoForSecurityGroup may have left set
            // on the shared object.
            copyPermissionsActionResultDTO.IsCopiedToUserSecurityGroup = false;
            foreach (var user in userInfos)
            {
                copyPermissionsActionResultDTO.SiteId = siteId;
                copyPermissionsActionResultDTO.SiteName = siteName;
                copyPermissionsActionResultDTO.CopyPermissionsResultType = CopyPermissionsResultTypeEnum.CopyPermissions;
                copyPermissionsActionResultDTO.LoadingStepStatus = hadErrors ? LoadingStepStatusEnum.Error : LoadingStepStatusEnum.Finished;
                copyPermissionsActionResultDTO.CopiedToPrincipalDisplayName = user.DisplayName;
                copyPermissionsActionResultDTO.CopiedToPrincipalId = user.PrincipalID;
                // The same instance is sent each time and then overwritten by the next iteration,
                // so every event carries the values set just before it.
                progressNotifier.OnJobUpdated(copyPermissionsActionResultDTO);
            }

            // The transfer event does not reset the target name and id, so it still carries the
            // values from the last target in the loop.
            if (shouldTransfer)
            {
                copyPermissionsActionResultDTO.SiteId = siteId;
                copyPermissionsActionResultDTO.SiteName = siteName;
                copyPermissionsActionResultDTO.CopyPermissionsResultType = CopyPermissionsResultTypeEnum.TransferPermissions;
                copyPermissionsActionResultDTO.LoadingStepStatus = hadErrors ? LoadingStepStatusEnum.Error : LoadingStepStatusEnum.Finished;
                progressNotifier.OnJobUpdated(copyPermissionsActionResultDTO);
            }
        }

        /// <summary>
        /// Sends one event per security group principal, each with the CopyToSecurityGroup type, an
        /// Error loading status and the security group flag set.
        /// </summary>
        private void jobUpdateInfoForSecurityGroup(CopyPermissionsResultDTO copyPermissionsActionResultDTO, int siteId, string siteName, IEnumerable<UserInfo> userInfos, IProgressNotifier progressNotifier)
        {
            foreach (var user in userInfos)
            {
                copyPermissionsActionResultDTO.SiteId = siteId;
                copyPermissionsActionResultDTO.SiteName = siteName;
                copyPermissionsActionResultDTO.CopyPermissionsResultType = CopyPermissionsResultTypeEnum.CopyToSecurityGroup;
                copyPermissionsActionResultDTO.LoadingStepStatus = LoadingStepStatusEnum.Error;
                copyPermissionsActionResultDTO.CopiedToPrincipalDisplayName = user.DisplayName;
                copyPermissionsActionResultDTO.CopiedToPrincipalId = user.PrincipalID;
                // jobUpdateInfo clears this flag again before it sends its own events on the
                // same object.
                copyPermissionsActionResultDTO.IsCopiedToUserSecurityGroup = true;
                progressNotifier.OnJobUpdated(copyPermissionsActionResultDTO);
            }
        }
    }
}
