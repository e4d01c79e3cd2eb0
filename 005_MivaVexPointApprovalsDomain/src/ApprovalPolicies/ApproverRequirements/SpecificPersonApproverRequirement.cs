/*
 * Requirement that one given approver sign off. Their ApproverId is the only parameter stored in
 * the base class's bag.
 */
using System;
using System.Collections.Generic;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements
{
    public class SpecificPersonApproverRequirement : ApproverRequirement
    {
        public ApproverId ApproverId
        {
            get => (ApproverId) this["ApproverId"]!;
            private set => this["ApproverId"] = value;
        }

        public SpecificPersonApproverRequirement(ApproverId approverId)
        {
            // A null id throws ArgumentNullException before anything is stored.
            if (approverId == null)
            {
                throw new ArgumentNullException("Must provide an ApproverId");
            }

            ApproverId = approverId;
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            // The only equality component is ApproverId, and Type is not among them.
            yield return ApproverId;
        }

        protected override void checkValue(string key, object value)
        {
            // Only the exact key ApproverId is accepted. Other keys throw before anything is
            // stored.
            if (key != "ApproverId")
            {
                throw new ArgumentOutOfRangeException(key + " not supported for SpecificPersonApproverRequirement");
            }
        }

        public override ApproverRequirementType Type => ApproverRequirementType.ApprovedBySpecificPerson;
    }
}
