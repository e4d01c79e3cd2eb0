/*
 * Stores each kind of crawled data in bulk, with one method per entry type, and each method takes
 * a sequence of entries. The entry types refer to each other through key fields rather than object
 * references, so related batches connect through shared fields such as SharePoint GUIDs and
 * principal IDs.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading
{
    public interface ICrawlerRepoHelper
    {
        void InsertSharePointObjects(IEnumerable<ISharePointObjectCrawlerEntries> sharePointObjects);
        void InsertSharingLinks(IEnumerable<ISharePointSharingLinksCrawlerEntries> sharingLinks);
        void InsertAccessRequests(IEnumerable<ISharePointObjectPendingAccessRequestCrawlerEntry> allWebsAccessRequestsForSite);
        void InsertSiteCollectionAdministrators(IEnumerable<ISiteAdministratorsCrawlerEntry> administrators);
        void InsertSiteCollectionPrincipals(IEnumerable<ISitePrincipalCrawlerEntry> siteUsers);
        void InsertSiteRoleDefinitions(IEnumerable<ISharePointRoleCrawlerEntry> roles);
        /// <summary>
        /// Each assignment names its object by GUID, and its principal and role by the same-named
        /// integer IDs that principal and role entries carry.
        /// </summary>
        void InsertRoleAssignments(IEnumerable<ISharePointSiteRoleAssignmentsCrawlerEntry> roleAssignments);
        void InsertGroupSettings(IEnumerable<IGroupSettingsCrawlerEntry> groupSettings);
        void InsertGroupMembers(IEnumerable<ISiteGroupMembers> groupMembers);

        void InsertSecurityGroups(IEnumerable<IConnectedSecurityGroupCrawlerEntry> securityGroups);
        void InsertPrivateChannels(IEnumerable<IPrivateChannelCrawlerEntry> privateChannels);
    }
}
