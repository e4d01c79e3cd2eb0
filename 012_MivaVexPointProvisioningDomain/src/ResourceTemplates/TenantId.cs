/*
 * Typed integer id for a tenant, constructed only through the static Of factory.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates
{
    public class TenantId: TypedIdValueBase<int>
    {
        private TenantId(int value) : base(value) { }

        public static TenantId Of(int value)
        {
            return new TenantId(value);
        }
    }
}
