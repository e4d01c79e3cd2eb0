/*
 * Removes principals' access from SharePoint sites by grouping the requested site and principal
 * entries by site collection and running one RemoveSitePermissions job per collection. The manager
 * keeps the injected repositories, services and contexts and hands them, with the caller's
 * progress notifier, to each job. The notifier hears of the start with the total entry count, gets
 * a failed entry for each collection whose job throws, and then gets the final state. A failure in
 * one collection does not stop the others.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.UserActions;
using MivaVex.SecurityManager.Base.Notifier.DTO.UserActions.Stats;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Managers;
using System;
using System.Linq;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;

namespace MivaVex.SecurityManager.Business.Governance
{
    public class RemoveSitePermissionsManager
    {
        private readonly IPrincipalRepository _principalRepository;

        private readonly IGraphGroupManager _graphGroupManager;

        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;

        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;

        private readonly ISystemPrincipalsService _systemPrincipalsService;

        private readonly ISharePointCrawlerFactory _sharePointCrawlerFactory;

        private readonly IPointAuthenticationContext _authenticationContext;

        private readonly IPointSecurityContext _pointSecurityContext;

        public RemoveSitePermissionsManager(
            IPrincipalRepository principalRepository, 
            IPointAuthenticationContext authenticationContext, 
            IGraphGroupManager graphGroupManager, 
            IUnifiedGroupsRepository unifiedGroupsRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            ISystemPrincipalsService systemPrincipalsService,
            ISharePointCrawlerFactory sharePointCrawlerFactory,
            IPointSecurityContext pointSecurityContext)
        {
            _principalRepository = principalRepository;
            _authenticationContext = authenticationContext;
            _graphGroupManager = graphGroupManager;
            _unifiedGroupsRepository = unifiedGroupsRepository; 
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _systemPrincipalsService = systemPrincipalsService;
            _sharePointCrawlerFactory = sharePointCrawlerFactory;
            _pointSecurityContext = pointSecurityContext;
        }

        public void RemovePermissionsOnSiteRecursively(UserToDeleteFromSitesDTO selectedSitesToRemoveAccess, IProgressNotifier progressNotifier)
        {
            var hasExceptions = false;

            // The count is the number of site and principal entries, not the number of distinct
            // site collections, so several entries can share one collection.
            progressNotifier.OnJobStarted(new InitialEntityDTO(selectedSitesToRemoveAccess.SitesToRemoveAccessFrom.Count));

            // Example: entries (A, p1), (A, p2) and (B, p1) give two keys, A with two items and B
            // with one, so collection A is processed once for both p1 and p2. GroupBy never yields
            // an empty group, so index 0 below always exists.
            var sites = selectedSitesToRemoveAccess.SitesToRemoveAccessFrom.GroupBy(x => x.SiteCollectionId).ToDictionary(x => x.Key, x => x.ToList());

            foreach (var kvp in sites)
            {
                try
                {
                    // Only the first entry's URL and site type are used for the whole group, so
                    // the other entries in a group contribute just their PrincipalId.
                    var siteInfo = new ConnectedSiteCollectionInfo(kvp.Value[0].Url, _authenticationContext.TenantGuid, kvp.Key, kvp.Value[0].SiteType);

                    var removeSitePermissions = new RemoveSitePermissions(_principalRepository,
                                                                          siteInfo,
                                                                          progressNotifier,
                                                                          _graphGroupManager,
                                                                          _unifiedGroupsRepository,
                                                                          _sharePointObjectsRepository,
                                                                          _systemPrincipalsService,
                                                                          kvp.Value.Select(x => x.PrincipalId).ToList(),
                                                                          selectedSitesToRemoveAccess.TenantId,
                                                                          _sharePointCrawlerFactory,
                                                                          _pointSecurityContext);

                    // The out flag carries failures the job handled itself without throwing, which
                    // is why they must be merged here as well as in the catch block.
                    removeSitePermissions.StartRemovingUserAccessOnSite(_authenticationContext, out bool hasSiteExceptions);
                    // OR-ing keeps the flag true once any collection has failed, so a later
                    // successful collection cannot clear it.
                    hasExceptions |= hasSiteExceptions;
                }
                catch (Exception ex)
                {
                    // A thrown exception aborts only this collection; the loop then continues with
                    // the next key.
                    hasExceptions = true;

                    // The failure notification names only the first entry's principal and site
                    // name, even when the group held several principals.
                    var user = kvp.Value[0];
                    var notifierModel = new UserAccessChangedEntityDTO(user.PrincipalId, user.UserName, RemoveAccessActionTypeEnum.ManageTenant_SPO_Site, user.SiteName, kvp.Key)
                    {
                        LoadingStepStatus = LoadingStepStatusEnum.Failed,
                        ErrorMessage = ex.Message
                    };
                    progressNotifier.OnJobUpdated(notifierModel);
                    LogManager.WriteException(ex);
                }
            }

            // The overall state is HasFailed if any collection threw or reported exceptions, and
            // Completed otherwise.
            progressNotifier.OnJobFinished(null, hasExceptions ? ProgressActionStateEnum.HasFailed : ProgressActionStateEnum.Completed);
        }
    }
}
