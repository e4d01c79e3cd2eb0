/*
 * Typed integer id for provision requests, created through Of. The constructor is protected, so
 * subclasses can still build one.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests
{
    public class ResourceProvisionRequestId: TypedIdValueBase<int>
    {
        protected ResourceProvisionRequestId(int value): base(value)
        {
        }

        public static ResourceProvisionRequestId Of(int value) {
            return new ResourceProvisionRequestId(value);
        }
    }
}
