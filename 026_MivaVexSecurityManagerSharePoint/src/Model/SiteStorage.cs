/*
 * Plain data holder pairing a tenant, a site guid and a date id with a storage size in megabytes.
 */
using System;

namespace MivaVex.SecurityManager.SharePointWorker.Model
{
    public class SiteStorage
    {
        public Int32 TenantID { get; set; }
        public Guid SiteGuid { get; set; }
        public Int32 DateID { get; set; }
        public Int64 StorageInMb { get; set; }
    }
}
