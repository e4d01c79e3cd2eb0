/*
 * Guid-keyed refresh record that also carries a tenant id and group object id.
 */
namespace MivaVex.SecurityManager.TaskMaster.Models.TableTypes
{
    using System;

    public class SecurityGroupRefreshStatus : RefreshStatusBase<Guid>
    {
        public int TenantId { get; set; }

        public Guid GroupObjectId { get; set; }
    }
}
