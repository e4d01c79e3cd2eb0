/*
 * Links one object, by GUID, to a principal and a role, each given by integer ID.
 */
using System;

#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface ISharePointSiteRoleAssignmentsCrawlerEntry
    {
        Guid SharePointObjectGuid { get; }
        int PrincipalSharePointID { get; }
        int RoleSPID { get; }
    }
}
