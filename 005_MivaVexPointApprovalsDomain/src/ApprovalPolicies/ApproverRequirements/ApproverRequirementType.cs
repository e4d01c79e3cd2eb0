/*
 * Defines three approver requirement kinds as Enumeration values with fixed ids 1, 2 and 3 and
 * display names.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements
{
    public class ApproverRequirementType : Enumeration
    {
        /// <summary>
        /// Each getter builds a new instance on every read instead of returning one shared object.
        /// </summary>
        public static ApproverRequirementType ApprovedByManager { get=> new ApproverRequirementType(1, "Approved By Manager");  }
        public static ApproverRequirementType ApprovedByPointAdmin { get=> new ApproverRequirementType(2, "Approved by MivaVex Point Admin");  }
        public static ApproverRequirementType ApprovedBySpecificPerson { get=> new ApproverRequirementType(3, "Approved By Specific Person"); }

        public ApproverRequirementType(int id, string name) : base(id, name)
        {
        }
    }
}
