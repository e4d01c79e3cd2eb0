/*
 * Describes a sharing link on an object: its URL and kind, optional dates and group, and whether
 * it requires a password.
 */
using System;


#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface ISharePointSharingLinksCrawlerEntries
    {
        Guid SharePointObjectGuid { get; }
        string LinkUrl { get; }
        DateTime? CreatedOn { get; }
        DateTime? ExpiresOn { get; }
        int SharingLinkKindID { get; }
        int? AssociatedGroupSPID { get; }

        bool RequiresPassword { get; }
    }
}
