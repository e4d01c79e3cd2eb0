/*
 * Carries a list's ID, SharePoint Guid, tenant id, name, URL, site-relative URL and item count; it
 * has no navigation properties.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class LoadedListsData
    {
        public int ListID { get; set; }
        public Guid SPGuid { get; set; }
        public int TenantID { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public int ItemCount { get; set; }
        public string RelativeSiteUrl { get; set; }
    }
}
