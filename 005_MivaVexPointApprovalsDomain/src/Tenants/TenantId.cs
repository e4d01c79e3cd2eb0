/*
 * Wraps an int as the typed id of a tenant, which is used when resolving approvers.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.Tenants {
    public class TenantId : TypedIdValueBase<int> {
        private TenantId(int value) : base(value) {
        }

        public static TenantId Of(int value)
        {
            return new TenantId(value);
        }
    }
}
