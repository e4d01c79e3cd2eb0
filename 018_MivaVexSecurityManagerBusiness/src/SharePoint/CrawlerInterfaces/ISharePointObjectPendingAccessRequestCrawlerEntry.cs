/*
 * Describes one pending access request: who it is for, by principal ID, which object it targets,
 * when it was made and who approves it.
 */
using System;


#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface ISharePointObjectPendingAccessRequestCrawlerEntry
    {
        Guid SharePointObjectSPGuid { get; }
        int RequestedForPrincipalSharePointID { get; }
        Guid RequestedSharePointObjectSPGuid { get; }
        DateTime RequestDate { get; }
        string Approver { get; }
    }
}
