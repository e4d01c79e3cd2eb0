/*
 * Describes one crawled SharePoint object, linked to others by GUID through ParentSPGuid and
 * FirstUniqueAncestorGuid. Name, the three GUIDs and LastUpdated can be set after creation; the
 * rest are read-only, and the nullable members may be absent.
 */
using System;


#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface ISharePointObjectCrawlerEntries
    {
        string Name { get; set; }
        int SPObjectTypeID { get; }
        Guid SPGuid { get; set; }
        Guid ParentSPGuid { get; set; }
        Guid FirstUniqueAncestorGuid { get; set; }
        bool IsRootWeb { get; }
        bool HasUniqueRoleAssignments { get; }
        string Url { get; }
        int? ListTemplateTypeID { get; }
        DateTime? LastUpdated { get; set; }
        DateTime? CreatedOn { get; }
        string CreatedBy { get; }
        string ModifiedBy { get; }
    }
}
