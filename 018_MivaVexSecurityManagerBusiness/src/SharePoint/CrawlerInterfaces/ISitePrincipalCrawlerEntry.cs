/*
 * Describes a site principal by login, display name, type ID and numeric ID; email, group
 * sharing-link kind and AAD object ID may be null.
 */
using System;

#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface ISitePrincipalCrawlerEntry
    {
        string LoginName { get; }
        string DisplayName { get; }
        int PrincipalTypeID { get; }
        string? Email { get; }
        bool ExternalUser { get; }
        int? GroupSharingLinkKindID { get; }
        int PrincipalSharePointID { get; }
        Guid? AADObjectID { get; }
    }
}
