using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// A sharing link on an item; SharingLinkKindID holds a SharingLinkKindEnum value.
    /// </summary>
    public class SharingLinksData
    {
        public int SiteID { get; set; }
        public int ItemDatabaseID { get; set; }
        public Guid SPGuid { get; set; }
        public int SharingLinkKindID { get; set; }
        public string Link { get; set; }
        public int? AssociatedSharePointGroupID { get; set; }
    }
}
