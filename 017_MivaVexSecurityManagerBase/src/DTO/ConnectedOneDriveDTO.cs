/*
 * Describes one connected OneDrive: its integer id, display name, owner login and URL, and its
 * tenant by Guid, database id and name.
 */
using System;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class ConnectedOneDriveDTO
    {
        public int ID { get; set; }
        public string DisplayName { get; set; }
        public string OwnerLoginName { get; set; }
        public Guid TenantGuid { get; set; }
        public int TenantDatabaseId { get; set; }
        public string TenantName { get; set; }
        public string Url { get; set; }
    }
}
