/*
 * Requirement that a manager approve. It holds a fallback approver id in the base class's
 * parameter bag under the key FallbackApproverId.
 */
using System;
using System.Collections.Generic;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements
{
    public class ApproveByManagerRequirement : ApproverRequirement
    {
        public ApproverId FallbackApproverId
        {
            // Reads the stored parameter back and casts it. The constructor has already set it,
            // and it rejects a null value.
            get => (ApproverId) this["FallbackApproverId"]!;
            private set => this["FallbackApproverId"] = value;
        }

        public ApproveByManagerRequirement(ApproverId fallbackApproverId)
        {
            if (fallbackApproverId == null)
            {
                throw new ArgumentNullException("Must provide an FallbackApproverId");
            }

            FallbackApproverId = fallbackApproverId;
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return FallbackApproverId;
            yield return Type;
        }

        /// <summary>
        /// Only the FallbackApproverId key is accepted. Any other key throws before anything is
        /// stored.
        /// </summary>
        protected override void checkValue(string key, object value)
        {
            if (key != "FallbackApproverId")
            {
                throw new ArgumentOutOfRangeException(key + " not supported for SpecificPersonApproverRequirement");
            }
        }

        public override ApproverRequirementType Type => ApproverRequirementType.ApprovedByManager;
    }
}
