using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// One stored SharePoint object (site, web, list, folder or item) with its tenant and its
    /// connected site collection.
    /// </summary>
    public class SharePointObjectInfo
    {
        public int ID { get; set; }
        public int TenantID { get; set; }
        public int ConnectedSiteID { get; set; }
        public Guid SPGuid { get; set; }
        public int SPObjectTypeID { get; set; }
        public int? ListTemplateTypeID { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public bool IsRootWeb { get; set; }
        public bool HasUniqueRoleAssignments { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? LastUpdated { get; set; }
    }
}
