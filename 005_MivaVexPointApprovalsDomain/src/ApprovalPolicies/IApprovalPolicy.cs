/*
 * Read-only views of a policy and its stages, implemented by ApprovalPolicy and
 * ApprovalStageDefinition. StageDefinitions is exposed as IApprovalStageDefinition, so code that
 * holds these interfaces can read names, descriptions, approvers and ids but cannot reach the
 * editing methods.
 */
using System.Collections.Generic;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.Tenants;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies
{
    public interface IApprovalPolicy
    {
        ApprovalPolicyId Id { get; }
        TenantId TenantId { get; }
        string Name { get; }
        string? Description { get; }
        IReadOnlyCollection<ApprovableItemType> AppliesTo { get; }
        IReadOnlyCollection<IApprovalStageDefinition> StageDefinitions { get; }
        bool InDraftMode { get; }
    }

    public interface IApprovalStageDefinition
    {
        string Name { get; }
        string? Description { get; }
        IReadOnlyCollection<ApproverRequirement> Approvers { get; }
        ApprovalStageDefinitionId Id { get; }
    }
}
