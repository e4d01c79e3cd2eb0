using System;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// A SharePoint object in a structure read from the database; ParentID is null at the root,
    /// PermissionScopeID names the scope whose role assignments apply to it.
    /// </summary>
    public class SharePointObjectNode : ISharePointObjectNode
    {
        public int ID { get; set; }
        public int? ParentID { get; set; }
        public int TenantID { get; set; }
        public int SiteID { get; set; }
        public Guid SPGuid { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public SharePointObjectTypeEnum SharePointObjectTypeID { get; set; }
        public int? ListTemplateTypeID { get; set; }
        public bool IsRootWeb { get; set; }
        public bool HasUniqueRoleAssignments { get; set; }
        public int PermissionScopeID { get; set; }
        public DateTime? LastUpdated { get; set; }
        public DateTime? CreatedOn { get; set; }
    }
}
