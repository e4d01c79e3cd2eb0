/*
 * Marks a policy type as ignored for one resource of a tenant until UntilDate, combining the
 * tenant id, a policy type enum, the resource id and the end date.
 */
using MivaVex.SecurityManager.Base.Enums.Policies;
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class IgnoredPolicy
    {
        public int TenantId { get; set; }
        public PolicyTypeEnum PolicyType { get; set; }
        public int ResourceId { get; set; }
        public DateTime UntilDate { get; set; }

        public virtual Tenant Tenant { get; set; }
    }
}
