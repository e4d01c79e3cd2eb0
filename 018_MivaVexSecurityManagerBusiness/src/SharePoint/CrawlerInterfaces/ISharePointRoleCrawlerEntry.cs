/*
 * Describes a role definition by title, description, numeric ID and a long base-permissions value.
 */
#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface ISharePointRoleCrawlerEntry
    {
        string Title { get; }
        string Description { get; }
        int SPID { get; }
        long BasePermissionsID { get; }
    }
}
