using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// The stored identity of a SharePoint object: its row id, its site and its SharePoint guid.
    /// </summary>
    public class SharePointObjectData
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public Guid SPGuid { get; set; }
        public int SPObjectTypeID { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public bool IsRootWeb { get; set; }
    }
}
