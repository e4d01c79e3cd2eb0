/*
 * Builds the concrete requirement for a requirement type from a params array of parameters.
 */
using System;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements
{
    public class DefaultApproverRequirementFactory : IApproverRequirementFactory
    {
        public ApproverRequirement Create(ApproverRequirementType type, params ApproverRequirementParam[] parameters)
        {
            if (type.Equals(ApproverRequirementType.ApprovedBySpecificPerson))
            {
                // Only the first parameter is read, and its name is ignored. For example, a Value
                // of "42" converts to 42 and becomes ApproverId.Of(42). An empty array throws
                // IndexOutOfRangeException, and a non-numeric string throws from Convert.
                var id = Convert.ToInt32(parameters[0].Value);
                return new SpecificPersonApproverRequirement(ApproverId.Of(id));
            }
            else if (type.Equals(ApproverRequirementType.ApprovedByManager))
            {
                var id = Convert.ToInt32(parameters[0].Value);
                return new ApproveByManagerRequirement(ApproverId.Of(id));
            }
            else if (type.Equals(ApproverRequirementType.ApprovedByPointAdmin))
            {
                return new ApproveByPointAdminRequirement();
            }

            // Any other requirement type ends here with InvalidOperationException.
            throw new InvalidOperationException($"{type} not supported");
        }
    }
}
