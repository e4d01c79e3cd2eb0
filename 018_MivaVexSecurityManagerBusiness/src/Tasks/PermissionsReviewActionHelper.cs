/*
 * Works out which row actions each active site or group may show in a permissions review list,
 * keyed by site id. Each of the three overloads drops deleted or archived entries. When the
 * tenant's base permissions grant global write access, it adds a manual-review action for every
 * remaining entry. It then adds a go-to-latest-review action for every remaining entry, collecting
 * everything in one PermissionsReviewActionsResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;

namespace MivaVex.SecurityManager.Business.Tasks
{
    public class PermissionsReviewActionHelper
    {
        private readonly IPointSecurityContext _securityContext;

        public PermissionsReviewActionHelper(IPointSecurityContext securityContext)
        {
            _securityContext = securityContext;
        }

        public PermissionsReviewActionsResult GetRowActions(int tenantId,
            IEnumerable<SiteInfo> sites)
        {
            PermissionsReviewActionsResult actionResult = new PermissionsReviewActionsResult();

            // Sites without a SharePoint object id are skipped as well, so they get no actions at
            // all. The query is lazy and is evaluated again in each pass below.
            IEnumerable<SiteInfo> activeSites = sites
                .Where(site => !site.State.IsDeletedOrArchived()
                               && site.SharePointObjectID.HasValue);

            // The admin action is added before the owner action. Under global write access a
            // passing site's list holds CreateManualPermissionsReview and then
            // GoToLatestPermissionsReviewForSite; without that access it holds only the latter.
            if (_securityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess)
            {
                actionResult.AddGlobalAdminActions(activeSites.Select(site => site.DatabaseId));
            }

            activeSites.ForEach(site => actionResult.AddOwnerSiteAction(site.DatabaseId));

            return actionResult;
        }

        public PermissionsReviewActionsResult GetRowActions(int tenantId,
            IEnumerable<UnifiedGroupOverviewData> groups)
        {
            PermissionsReviewActionsResult actionResult = new PermissionsReviewActionsResult();

            // Unlike the other overloads, there is no check on the connected site id here; each
            // group is keyed by its ConnectedSiteDatabaseId as is.
            IEnumerable<UnifiedGroupOverviewData> activeGroups = groups
                .Where(group => !group.State.IsDeletedOrArchived());

            if (_securityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess)
            {
                actionResult.AddGlobalAdminActions(activeGroups.Select(group => group.ConnectedSiteDatabaseId));
            }

            activeGroups.ForEach(group => actionResult.AddOwnerSiteAction(group.ConnectedSiteDatabaseId));

            return actionResult;
        }

        public PermissionsReviewActionsResult GetRowActions(int tenantId,
            IEnumerable<UnifiedGroupData> groups)
        {
            PermissionsReviewActionsResult actionResult = new PermissionsReviewActionsResult();

            // Groups with no connected site collection are filtered out, so GetValueOrDefault
            // below always reads a set value.
            IEnumerable<UnifiedGroupData> activeGroups = groups
                .Where(group => !group.State.IsDeletedOrArchived() 
                                && group.ConnectedSiteCollectionID.HasValue);

            if (_securityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess)
            {
                actionResult.AddGlobalAdminActions(activeGroups.Select(group => group.ConnectedSiteCollectionID.GetValueOrDefault()));
            }

            activeGroups.ForEach(group => actionResult.AddOwnerSiteAction(group.ConnectedSiteCollectionID.GetValueOrDefault()));

            return actionResult;
        }
    }
}
