/*
 * Contract for turning a requirement type and its parameters into an ApproverRequirement.
 */
namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements
{
    public interface IApproverRequirementFactory
    {
        ApproverRequirement Create(ApproverRequirementType type, params ApproverRequirementParam[] parameters);
    }
}
