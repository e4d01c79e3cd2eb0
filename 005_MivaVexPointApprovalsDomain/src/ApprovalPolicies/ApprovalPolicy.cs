/*
 * Models an approval policy aggregate: a named, tenant-owned list of stage definitions, kept in
 * the order they were added, and the item types the policy applies to. A new policy starts in
 * draft mode, and most editing methods call ensureCanEdit first. Publish leaves draft mode and
 * adds ApprovalPolicyPublishedEvent, and DraftNewVersion reopens the policy for editing. New stage
 * ids come from IApprovalPolicyIdentityService. Auto-approve policies are built already out of
 * draft with no stages, and they cannot be reopened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Exceptions;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies
{
    /// <summary>
    /// Typed int identity for a policy. The constructor is private, so instances come only from Of.
    /// </summary>
    public class ApprovalPolicyId : TypedIdValueBase<int>
    {
        private ApprovalPolicyId(int value) : base(value)
        {
        }

        public static ApprovalPolicyId Of(int value)
        {
            return new ApprovalPolicyId(value);
        }
    }

    public sealed class ApprovalPolicy : Entity, IAggregateRoot, IApprovalPolicy
    {
        public ApprovalPolicyId Id { get; }
        public TenantId TenantId { get; }
        public string Name { get; private set; }
        public string? Description { get; private set; }

        public bool IsAutoApprovePolicy { get; private set; }

        public IReadOnlyCollection<ApprovableItemType> AppliesTo => _appliesTo;
        public IReadOnlyCollection<IApprovalStageDefinition> StageDefinitions => _stageDefinitions;

        /// <summary>
        /// Gates the methods that call ensureCanEdit. It is true from construction until Publish,
        /// and true again after DraftNewVersion.
        /// </summary>
        private bool _inDraftMode;
        public bool InDraftMode => _inDraftMode;
        private readonly List<ApprovalStageDefinition> _stageDefinitions = new List<ApprovalStageDefinition>();
        private readonly List<ApprovableItemType> _appliesTo = new List<ApprovableItemType>();

        /// <summary>
        /// Base constructor that sets the identity and starts the policy in draft mode. It leaves
        /// Name unset, and the other constructors chain through it.
        /// </summary>
        public ApprovalPolicy(ApprovalPolicyId id, TenantId tenantId)
        {
            Id = id;
            TenantId = tenantId;

            _inDraftMode = true;
        }

        /// <summary>
        /// A null, empty or whitespace-only name throws ArgumentException before Name or
        /// Description is set.
        /// </summary>
        public ApprovalPolicy(ApprovalPolicyId id, TenantId tenantId, int version, string name,
            string? description) : this(id, tenantId)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Approval policy must have a name specified");
            }

            Name = name;
            Description = description;
        }

        /// <summary>
        /// Rebuilds a policy with its full state. Null collections become empty lists. A policy
        /// that is neither a draft nor auto-approve must carry at least one stage, or
        /// ApprovalDomainException is thrown. The draft flag set by the chained constructor is
        /// overwritten last.
        /// </summary>
        internal ApprovalPolicy(ApprovalPolicyId id, TenantId tenantId, int version, string name,
            string? description, bool isDraft, IEnumerable<ApprovableItemType>? appliesTo,
            IEnumerable<ApprovalStageDefinition>? stageDefinitions, bool isAutoApprovePolicy)
            : this(id, tenantId, version, name, description)
        {
            var applyToActionTypes = appliesTo?.ToList() ?? new List<ApprovableItemType>();
            var stages = stageDefinitions?.ToList() ?? new List<ApprovalStageDefinition>();

            if (!isDraft && !isAutoApprovePolicy)
            {
                assertStageDefinitions(stages);
            }

            _appliesTo = applyToActionTypes;
            _stageDefinitions = stages;
            IsAutoApprovePolicy = isAutoApprovePolicy;
            _inDraftMode = isDraft;
        }

        public static ApprovalPolicy CreateAutoApprovalPolicy(ApprovalPolicyId id, TenantId tenantId)
        {
            // With isDraft false and isAutoApprovePolicy true the stage check is skipped. The
            // result has no stages and no item types, and it is not editable.
            return new ApprovalPolicy(id, tenantId, 1, "Automatically Approve", null, false, null, null, true);
        }

        /// <summary>
        /// Reopens a published policy for editing. It throws if a draft is already open, and it
        /// throws for an auto-approve policy, so such a policy stays fixed.
        /// </summary>
        public void DraftNewVersion()
        {
            if (_inDraftMode)
                throw new ApprovalDomainException("The previous version has not yet been published");

            if (IsAutoApprovePolicy)
            {
                throw new ApprovalDomainException("Cannot edit auto approve approval policy");
            }

            _inDraftMode = true;
        }

        public void DefineNewStage(IApprovalPolicyIdentityService approvalPolicyIdentityService, string name,
            string? description, IEnumerable<ApproverRequirement> approverRequirements)
        {
            ensureCanEdit();

            // The stage id is drawn before the stage is built. If the stage constructor throws on
            // a bad name or on empty approvers, the list is left unchanged.
            _stageDefinitions.Add(new ApprovalStageDefinition(approvalPolicyIdentityService.NextStageDefinitionId(), name,
                description, approverRequirements));
        }

        /// <summary>
        /// The stage takes the name, description and approvers passed in.
        /// </summary>
        public void RedefineStage(ApprovalStageDefinitionId stageId, string name, string? description,
            IEnumerable<ApproverRequirement> approverRequirements)
        {
            ensureCanEdit();

            var stage = _stageDefinitions.FirstOrDefault(x => x.Id.Equals(stageId));

            if (stage == null)
                throw new ApprovalDomainException(
                    $"Stage with id ({stageId}) does not exist in the approval policy {this.Id}");

            // Describe runs before UpdateApprovers, so an empty approver list throws after the
            // name and description have already been changed.
            stage.Describe(name, description);
            stage.UpdateApprovers(approverRequirements);
        }

        public void RemoveStage(ApprovalStageDefinitionId stageId)
        {
            ensureCanEdit();
            var stage = _stageDefinitions.FirstOrDefault(x => x.Id.Equals(stageId));

            // An unknown id is ignored here, whereas RedefineStage throws for one.
            if (stage != null) _stageDefinitions.Remove(stage);
        }

        public void WithdrawForType(ApprovableItemType type)
        {
            ensureCanEdit();
            // List.Remove drops only the first matching entry and does nothing if the type is
            // absent.
            _appliesTo.Remove(type);
        }

        public void ApplyToType(ApprovableItemType type)
        {
            ensureCanEdit();
            // There is no duplicate check: applying the same type twice stores it twice, and a
            // single WithdrawForType then leaves one copy.
            _appliesTo.Add(type);
        }

        public void ClearAppliedItemTypes()
        {
            _appliesTo.Clear();
        }

        public void Describe(string name, string? description)
        {
            ensureCanEdit();

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("An approval policy must have a name specified");
            }

            Name = name;
            Description = description;
        }

        public void Publish(bool applyToInProgressProcesses)
        {
            // Passing true throws before any state changes.
            if (applyToInProgressProcesses)
            {
                throw new ApprovalDomainException("Applying policies to in progress requests is not supported (yet)");
            }

            // At least one stage is required whatever IsAutoApprovePolicy says. The draft flag is
            // cleared and the event added only after this check passes.
            assertStageDefinitions(_stageDefinitions);
            _inDraftMode = false;
            AddDomainEvent(new ApprovalPolicyPublishedEvent(this));
        }

        private void assertStageDefinitions(List<ApprovalStageDefinition> stages)
        {
            if (stages == null || !stages.Any())
                throw new ApprovalDomainException("Approval policy must stages defined");
        }

        private void ensureCanEdit()
        {
            if (!_inDraftMode)
                throw new ApprovalDomainException($"Policy with Id({Id}) is not currently editable");
        }

        /// <summary>
        /// Identity rests on Id alone, so stages and names play no part.
        /// </summary>
        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Id;
        }

        /// <summary>
        /// Exposes the typed id through the aggregate-root contract as its untyped base.
        /// </summary>
        TypedIdValueBase IAggregateRoot.Id => Id;
    }
}
