/*
 * Requirement that a point admin approve. It carries no parameters.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements
{
    public class ApproveByPointAdminRequirement : ApproverRequirement
    {
        protected override IEnumerable<object> GetEqualityComponents()
        {
            // Only Type takes part in equality, so every instance yields the same components.
            yield return Type;
        }

        protected override void checkValue(string key, object value)
        {
            // Every key is rejected, so the parameter bag always stays empty.
            throw new ArgumentOutOfRangeException(key + " not supported for ApproveByPointAdminRequirement");
        }

        public override ApproverRequirementType Type => ApproverRequirementType.ApprovedByPointAdmin;
    }
}
