/*
 * Identifies a SharePoint object by site URL plus site collection, subsite, list and item ids,
 * alongside tenant and database ids. The deeper-level fields are nullable or strings and may be
 * left empty.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Base.Model
{
    public class ClientObjectIdentity
    {
        public Guid? TenantId { get; set; }
        public SharePointObjectTypeEnum ObjectType { get; set; }
        public string SiteUrl { get; set; }
        public object SiteCollectionSpId { get; set; }
        public int SiteCollectionId { get; set; }
        public string SubsiteSpId { get; set; }
        public string ListSpId { get; set; }
        public int? ListItemId { get; set; }
        public string ListItemSpId { get; set; }
        public string ListName { get; set; }
        public int TenantDatabaseId { get; set; }
        public int? DatabaseId { get; set; }
    }
}
