/*
 * Flat row returned by the policy list query, one per policy, with its ids, text fields and counts
 * of requests and stages.
 */
namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.GetAllApprovalPolicies
{
    public class ApprovalPolicyDto
    {
        public int PolicyId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int TenantId { get; set; }
        public int ActiveRequests { get; set; }
        public int ApprovalStagesCount { get; set; }
    }
}
