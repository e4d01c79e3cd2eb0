/*
 * Holds one group's tenant, object ID and deleted flag as read back after a merge.
 */
using System;

namespace MivaVex.SecurityManager.AutoDiscoverWorker.Database
{
    public class GroupWithChangedDeletedStatus
    {
        public int TenantID { get; set; }
        public Guid GroupObjectID { get; set; }
        public bool IsDeleted { get; set; }
    }
}
