/*
 * Describes one SharePoint group's settings as read by a crawl: its login name, owner, numeric
 * group ID, and flags that govern who can view or edit membership and how join or leave requests
 * work.
 */
#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface IGroupSettingsCrawlerEntry
    {
        string LoginName { get; }
        string Description { get; }

        string OwnerLoginName { get; }
        int SharePointGroupID { get; }
        bool AllowMembersEditMembership { get; }
        bool OnlyAllowMembersViewMembership { get; }
        bool AutoAcceptRequestToJoinLeave { get; }
        bool AllowRequestToJoinLeave { get; }
        string MembershipRequestEmails { get; }
    }
}
