using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies
{
    /// <summary>
    /// One approver requirement of a stage: Type is the ApproverRequirementType id, Params its
    /// named parameters (empty, not null, when none are given).
    /// </summary>
    public class ApproverRequirementDto
    {
        public int Type { get; set; }
        public Dictionary<string, object> Params { get; set; } = new Dictionary<string, object>();

        public ApproverRequirementDto()
        {
        }

        public ApproverRequirementDto(ApproverRequirement requirement)
        {
            Type = requirement.Type.Id;
            Params = requirement.ToDictionary(x => x.Name, x => x.Value);
        }
    }
}
