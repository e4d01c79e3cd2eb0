/*
 * Typed integer id for an approval policy; instances come only from Of because the constructor is
 * private.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates
{
    public class ApprovalPolicyId : TypedIdValueBase<int>
    {
        private ApprovalPolicyId(int value) : base(value) { }

        public static ApprovalPolicyId Of(int value)
        {
            return new ApprovalPolicyId(value);
        }
    }
}
