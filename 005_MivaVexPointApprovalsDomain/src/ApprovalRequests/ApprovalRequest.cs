/*
 * Holds one approval request as an aggregate: who asked, for which item and tenant, its overall
 * status and its ordered list of stages. StartApprovalProcess either approves the request at once
 * under an auto-approve policy or builds stages from the policy's definitions and starts the first
 * one. Approve and Reject pass each answer to the named stage and start the next stage when one
 * finishes. They then derive the request status from the stages. Each transition, including
 * cancellation, records domain events through AddDomainEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalRequests.Events;
using MivaVex.Point.Approvals.Domain.Exceptions;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    public class ApprovalRequest : Entity, IAggregateRoot {
        /// <summary>
        /// Kept in the order of the policy's stage definitions; that order decides which stage may
        /// be answered and which one starts next.
        /// </summary>
        private List<ApprovalProcessStage> _stages;

        // ReSharper disable once InconsistentNaming
        private const int maxCommentLength = 2048;

        public ApprovalRequestId Id { get; }
        public DateTime RequestedOn { get; }

        /// <summary>
        /// Stays unset for auto-approved requests and for requests that were never started.
        /// </summary>
        public ApprovalPolicyId PolicyId { get; private set; }
        public RequesterId RequesterId { get; }
        public TenantId TenantId { get; }
        public ApprovableItem ApprovableItem { get; }

        public ApprovalRequestStatusEnum Status { get; private set; }
        /// <summary>
        /// Set when the request ends Approved or Rejected; cancellation does not set it.
        /// </summary>
        public DateTime? ResolvedOn { get; private set; }

        public IReadOnlyCollection<IApprovalProcessStage> Stages => _stages;
        /// <summary>
        /// Also true before the process starts, since a new request has no stages.
        /// </summary>
        public bool HasAutoApprovalPolicy => _stages == null || _stages.Count == 0;
        public IApprovalProcessStage ActiveStage => getActiveStage();

        /// <summary>
        /// Returns the first stage in Processing, or null when there is none, such as before the
        /// start, after completion or after cancellation.
        /// </summary>
        private ApprovalProcessStage getActiveStage() {
            return _stages.FirstOrDefault(x => x.Status == ApprovalProcessStageStatusEnum.Processing);
        }

        /// <summary>
        /// Takes status, stages and request time as given, without any checks.
        /// </summary>
        internal ApprovalRequest(ApprovalRequestId id, TenantId tenantId, RequesterId requester,
            ApprovableItem approvableItem, ApprovalRequestStatusEnum status, IEnumerable<ApprovalProcessStage> stages,
            DateTime requestedOn) {
            Id = id;
            TenantId = tenantId;
            ApprovableItem = approvableItem;
            RequesterId = requester;
            Status = status;
            RequestedOn = requestedOn;
            _stages = stages.ToList();
        }

        /// <summary>
        /// A new request starts Created with no stages and is timestamped with the current UTC
        /// time.
        /// </summary>
        public ApprovalRequest(ApprovalRequestId id, TenantId tenantId, RequesterId requester,
            ApprovableItem approvableItem)
            : this(id, tenantId, requester, approvableItem, ApprovalRequestStatusEnum.Created,
                new List<ApprovalProcessStage>(), DateTime.UtcNow) {
        }

        /// <summary>
        /// Unlike getStage, returns any stage by id regardless of order; an unknown id throws.
        /// </summary>
        public IApprovalProcessStage GetStage(ApprovalProcessStageId stageId) {
            var stage = _stages.FirstOrDefault(x => x.Id.Equals(stageId));
            if (stage == null)
                throw new ApprovalDomainException("Must provide a valid stage id");

            return stage;
        }

        /// <summary>
        /// An auto-approve policy resolves a Created request at once, leaving PolicyId unset
        /// and stages empty.
        /// </summary>
        public void StartApprovalProcess(ApprovalPolicy policy, IApproverResolutionService approverResolutionService) {
            if (policy.IsAutoApprovePolicy) {
                if (Status != ApprovalRequestStatusEnum.Created)
                    throw new ApprovalDomainException(
                        $"Cannot start approval process. The approval request is already {Status}");
                Status = ApprovalRequestStatusEnum.Approved;
                ResolvedOn = DateTime.UtcNow;

                AddDomainEvent(new ApprovalRequestApprovedEvent(this));
                AddDomainEvent(
                    new ApprovalRequestCompletedEvent(this, ApprovalRequestCompletionStatusEnum.Approved));
                return;
            }

            PolicyId = policy.Id;
            if (Status != ApprovalRequestStatusEnum.Created)
                throw new ApprovalDomainException(
                    $"Cannot start approval process. The approval request is already {Status}");

            // Builds one stage per definition, in definition order, with each stage's approvers
            // resolved now.
            _stages = policy
                .StageDefinitions
                .Select(x => ApprovalProcessStage.FromApprovalStageDefinition(x, approverResolutionService,
                    TenantId, RequesterId)).ToList();

            // For a non-auto policy with no stage definitions, First throws
            // InvalidOperationException.
            var first = _stages.First();
            // Emits one ApprovalRequestedEvent per approver of the first stage, before the
            // stage-started and request-started events.
            startStageWithEvents(first);
            Status = ApprovalRequestStatusEnum.Processing;
            AddDomainEvent(new ApprovalProcessStageStartedEvent(this, first));
            AddDomainEvent(new ApprovalRequestStartedEvent(this));
        }

        public void CancelApprovalRequest(RequesterId requesterId) {
            // Canceling again is a no-op, and this check comes before the requester check, so
            // anyone may repeat it.
            if (Status == ApprovalRequestStatusEnum.Canceled) return;

            if (!requesterId.Equals(RequesterId))
                throw new ApprovalDomainException("Only the original requester can cancel the request");

            // Only Created or Processing requests get past this point; a Created request has no
            // active stage, so the stage cancel is skipped.
            if (Status == ApprovalRequestStatusEnum.Approved || Status == ApprovalRequestStatusEnum.Rejected)
                throw new ApprovalDomainException(
                    $"Cannot cancel an already processed approval request({Id})");

            var currentStage = getActiveStage();
            currentStage?.Cancel();

            Status = ApprovalRequestStatusEnum.Canceled;
            AddDomainEvent(new ApprovalRequestCanceledEvent(this));
        }

        /// <summary>
        /// Under the stage rules a successful approval finishes the stage. It is followed by the
        /// stage approved and completed events and the start of the next stage. After the last
        /// stage come the request approved and completed events. For example, with stages A and B,
        /// approving A starts B and keeps the request Processing, and approving B makes it
        /// Approved.
        /// </summary>
        public void Approve(ApprovalProcessStageId stageId, ApproverId approver, string comment) {
            if (Status != ApprovalRequestStatusEnum.Processing)
                throw new BrokenBusinessRuleException(BusinessRuleViolation.FromRule(
                    BusinessRules.CannotApproveNonActiveRequest,
                    $"The approval request with id({Id} is not currently active"));

            // Checked before any stage is touched, so a comment that is too long changes nothing.
            checkCommentLength(comment);

            var stage = getStage(stageId);
            stage.Approve(approver, comment);
            if (stage.IsFinished) {
                AddDomainEvent(new ApprovalProcessStageApproved(this, approver, stage));
                AddDomainEvent(new ApprovalProcessStageCompleted(this, approver, stage));
                var nextStage = getNextStage(stageId);
                if (nextStage != null) {
                    startStageWithEvents(nextStage);

                    AddDomainEvent(new ApprovalProcessStageStartedEvent(this, nextStage));
                }
            }

            Status = getStatusBasedOnStages();
            if (Status == ApprovalRequestStatusEnum.Approved) {
                ResolvedOn = DateTime.UtcNow;

                AddDomainEvent(new ApprovalRequestApprovedEvent(this));
                AddDomainEvent(
                    new ApprovalRequestCompletedEvent(this, ApprovalRequestCompletionStatusEnum.Approved));
            }
        }

        /// <summary>
        /// Any rejected stage makes the request Rejected at once, so the remaining stages never
        /// start.
        /// </summary>
        public void Reject(ApprovalProcessStageId stageId, ApproverId approver, string comment) {
            if (Status != ApprovalRequestStatusEnum.Processing)
                throw new BrokenBusinessRuleException(BusinessRuleViolation.FromRule(
                    BusinessRules.CannotRejectNonActiveRequest,
                    $"The approval request with id({Id} is not currently active"));

            checkCommentLength(comment);
            var stage = getStage(stageId);
            stage.Reject(approver, comment);
            // Status is recomputed before the events are raised, so the request is already
            // Rejected when they are.
            Status = getStatusBasedOnStages();

            if (stage.IsFinished) {
                AddDomainEvent(new ApprovalProcessStageRejected(this, approver, stage));
                AddDomainEvent(new ApprovalProcessStageCompleted(this, approver, stage));
            }

            if (Status == ApprovalRequestStatusEnum.Rejected) {
                ResolvedOn = DateTime.UtcNow;
                AddDomainEvent(new ApprovalRequestRejectedEvent(this));
                AddDomainEvent(
                    new ApprovalRequestCompletedEvent(this, ApprovalRequestCompletionStatusEnum.Rejected));
            }
        }

        /// <summary>
        /// A comment of 2048 characters passes and one of 2049 throws; the comment must not be
        /// null, since its Length is read.
        /// </summary>
        private static void checkCommentLength(string comment) {
            if (comment.Length > maxCommentLength)
                throw new BrokenBusinessRuleException(
                    BusinessRuleViolation.FromRule(BusinessRules.ResolveCommentTooLong));
        }

        /// <summary>
        /// A rejected stage anywhere decides the result; otherwise only the last stage's outcome
        /// counts, because stages finish in order. For example, A Approved with B Processing gives
        /// Processing. A finished last stage that is Canceled throws.
        /// </summary>
        private ApprovalRequestStatusEnum getStatusBasedOnStages() {
            var rejected = _stages.Any(x => x.Status == ApprovalProcessStageStatusEnum.Rejected);
            if (rejected) return ApprovalRequestStatusEnum.Rejected;

            var last = _stages.Last();
            if (last.IsFinished) {
                return last.Status switch {
                    ApprovalProcessStageStatusEnum.Approved => ApprovalRequestStatusEnum.Approved,
                    ApprovalProcessStageStatusEnum.Rejected => ApprovalRequestStatusEnum.Rejected,
                    _ => throw new ApprovalDomainException(
                        $"Cannot have a finished stage with {last.Status} status")
                };
            }

            return ApprovalRequestStatusEnum.Processing;
        }

        /// <summary>
        /// Starting the stage moves every response to Pending, and then one ApprovalRequestedEvent
        /// is raised per approver of the stage.
        /// </summary>
        private void startStageWithEvents(ApprovalProcessStage stage) {
            stage.StartStage();
            foreach (var response in stage.Responses)
                AddDomainEvent(new ApprovalRequestedEvent(Id, response.ApproverId, stage.Id));
        }

        /// <summary>
        /// Also refuses a stage whose previous stage is unfinished; the first stage has no previous
        /// stage and passes. Whether the stage itself is Processing is left to the stage's own
        /// checks.
        /// </summary>
        private ApprovalProcessStage getStage(ApprovalProcessStageId stageId) {
            var stage = _stages.FirstOrDefault(x => x.Id.Equals(stageId));
            if (stage == null)
                throw new ApprovalDomainException(
                    $"Stage with id ({stageId}) does not exist in the approval request ({Id}");

            // TakeWhile stops at the target stage by reference, so LastOrDefault gives the stage
            // just before it, or null for the first stage.
            var previous = _stages.TakeWhile(x => x != stage).LastOrDefault();
            if (previous != null && !previous.IsFinished)
                throw new ApprovalDomainException(
                    $"Stage with id ({stage.Id}) has not yet started in the approval request ({Id}");

            return stage;
        }

        private ApprovalProcessStage getNextStage(ApprovalProcessStageId stageId) {
            // Skips up to the given stage, then takes the one after it. For example, with stages
            // A, B and C, B gives C and C gives null.
            return _stages.SkipWhile(x => !x.Id.Equals(stageId)).ElementAtOrDefault(1);
        }

        protected override IEnumerable<object> GetIdentityComponents() {
            yield return Id;
        }

        /// <summary>
        /// Exposes the typed id through the aggregate-root interface.
        /// </summary>
        TypedIdValueBase IAggregateRoot.Id => Id;
    }
}
