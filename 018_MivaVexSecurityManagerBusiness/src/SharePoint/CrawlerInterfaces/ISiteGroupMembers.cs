/*
 * Pairs a parent and a child integer ID for group membership.
 */
#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface ISiteGroupMembers
    {
        int SharePointParentID { get; }
        int SharePointChildID { get; }
    }
}
