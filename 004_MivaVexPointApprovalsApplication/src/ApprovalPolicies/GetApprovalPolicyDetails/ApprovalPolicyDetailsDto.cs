/*
 * Full view of one policy returned by the details query: its ids, name, description, stage
 * definitions and a list of integers under AppliesTo.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.GetApprovalPolicyDetails
{
    public class ApprovalPolicyDetailsDto
    {
        public int PolicyId { get; set; }
        public int TenantId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public List<ApprovalStageDefinitionDto> StageDefinitions { get; set; }
        public List<int> AppliesTo { get; set; }
    }
}
