/*
 * Tracks one stage of an approval request: the approvers resolved for it, each one's response, and
 * the stage status. A stage is built NotStarted with every response at None. StartStage moves it
 * to Processing and marks all responses Pending, and it ends as Approved, Rejected or Canceled.
 * Within a stage one rejection outweighs everything; otherwise one approval is enough to approve
 * it. Once the stage finishes, responses still Pending are cleared back to None while answers
 * already given stay. ApprovalRequest calls StartStage, Approve, Reject and Cancel, and reads
 * IsFinished to decide when to move to the next stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.Exceptions;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    internal sealed class ApprovalProcessStage : Entity, IApprovalProcessStage {
        /// <summary>
        /// Keyed by approver, so each approver has at most one response; entries are replaced
        /// rather than changed, since ApproverResponse has no setters.
        /// </summary>
        private readonly Dictionary<ApproverId, ApproverResponse> _responses;
        private ApprovalProcessStageStatusEnum _status;

        public ApprovalProcessStageId Id { get; }
        public string Name { get; }
        public ApprovalProcessStageStatusEnum Status => _status;
        /// <summary>
        /// Canceled counts as finished, so resetPendingResponses also clears pending answers after
        /// Cancel.
        /// </summary>
        public bool IsFinished => Status == ApprovalProcessStageStatusEnum.Approved ||
                                  Status == ApprovalProcessStageStatusEnum.Rejected ||
                                  Status == ApprovalProcessStageStatusEnum.Canceled;
        /// <summary>
        /// A view over the dictionary's values, so it reflects later replacements instead of being
        /// a snapshot.
        /// </summary>
        public IReadOnlyCollection<ApproverResponse> Responses => _responses.Values;

        internal ApprovalProcessStage(ApprovalProcessStageId id, string name,
            ApprovalProcessStageStatusEnum status, IEnumerable<ApproverResponse> responses) {
            Id = id;
            Name = name;
            // ToDictionary throws ArgumentException if two responses share an approver id, so
            // callers must pass distinct approvers.
            _responses = responses.ToDictionary(x => x.ApproverId, x => x);
            _status = status;
        }

        public static ApprovalProcessStage FromApprovalStageDefinition(IApprovalStageDefinition definition,
            IApproverResolutionService approverResolutionService, TenantId tenantId, RequesterId requesterId) {
            // Resolves every approver definition for this tenant and requester, taking each
            // Resolve call's Result, then drops approvers found by more than one definition. For
            // example, definitions yielding {1,2} and {2,3} give responses for 1, 2 and 3. Without
            // Distinct the constructor's ToDictionary would throw on approver 2.
            var responses = definition.Approvers.SelectMany(
                    x => approverResolutionService.Resolve(tenantId, requesterId, x).Result)
                .Distinct()
                .Select(x => new ApproverResponse(x, ApproverResponseStatusEnum.None, null, null)).ToList();
            // The stage id reuses the definition's id value, so stage ids follow the policy's
            // definition ids.
            return new ApprovalProcessStage(ApprovalProcessStageId.Of(definition.Id), definition.Name,
                ApprovalProcessStageStatusEnum.NotStarted, responses);
        }

        /// <summary>
        /// The check must run first, while the status is still NotStarted, before the status is
        /// overwritten.
        /// </summary>
        internal void StartStage() {
            performPreStartChecks();
            _status = ApprovalProcessStageStatusEnum.Processing;
            startIndividualApproversEvaluation();
        }

        private void startIndividualApproversEvaluation() {
            // Loops over a copy so entries can be replaced during iteration; resolution time and
            // comment carry over unchanged.
            foreach (var response in _responses.Values.ToList()) {
                _responses[response.ApproverId] = new ApproverResponse(response.ApproverId,
                    ApproverResponseStatusEnum.Pending, response.ResolvedOn, response.Comment);
            }
        }

        private void performPreStartChecks() {
            if (Status != ApprovalProcessStageStatusEnum.NotStarted)
                throw new ApprovalDomainException("Cannot start an approval stage that is already evaluating");
        }

        /// <summary>
        /// Callers learn the outcome through Status and IsFinished. For example, with approvers 1
        /// and 2 Pending, an approval by 1 makes the stage Approved and resets 2 to None.
        /// </summary>
        internal void Approve(ApproverId approverId, string comment) {
            performStageStatusChecks();
            updateApproverResponse(approverId, ApproverResponseStatusEnum.Approved, comment);

            refreshStatus();
            resetPendingResponses();
        }

        internal void Reject(ApproverId approverId, string comment) {
            performStageStatusChecks();
            updateApproverResponse(approverId, ApproverResponseStatusEnum.Rejected, comment);
            refreshStatus();
            resetPendingResponses();
        }

        /// <summary>
        /// Rejection wins over approval, so a stage with one Rejected and one Approved response is
        /// Rejected; NotStarted and Canceled stages are left as they are.
        /// </summary>
        private void refreshStatus() {
            if (_status == ApprovalProcessStageStatusEnum.NotStarted ||
                _status == ApprovalProcessStageStatusEnum.Canceled)
                return;

            if (_responses.Values.Any(x => x.Status == ApproverResponseStatusEnum.Rejected))
                _status = ApprovalProcessStageStatusEnum.Rejected;
            else if (_responses.Values.Any(x => x.Status == ApproverResponseStatusEnum.Approved))
                _status = ApprovalProcessStageStatusEnum.Approved;
            else
                _status = ApprovalProcessStageStatusEnum.Processing;
        }

        /// <summary>
        /// Runs only on finished stages and clears only Pending responses, so answers already given
        /// keep their status, time and comment.
        /// </summary>
        private void resetPendingResponses() {
            if (!IsFinished) return;
            foreach (var response in _responses.Values.ToList()) {
                if (response.Status != ApproverResponseStatusEnum.Pending) continue;
                _responses[response.ApproverId] = new ApproverResponse(response.ApproverId,
                    ApproverResponseStatusEnum.None,
                    null,
                    null);
            }
        }

        /// <summary>
        /// An approver outside the stage's resolved set throws; otherwise the response is stamped
        /// with the current UTC time.
        /// </summary>
        private void updateApproverResponse(ApproverId approverId, ApproverResponseStatusEnum status, string comment) {
            if (!_responses.ContainsKey(approverId))
                throw new ApprovalDomainException("Cannot approve/reject. Approver was not included in stage.");

            _responses[approverId] =
                new ApproverResponse(approverId, status, DateTime.UtcNow, comment);
        }

        /// <summary>
        /// NotStarted and all finished statuses throw, so answers get through only while the stage
        /// is Processing.
        /// </summary>
        private void performStageStatusChecks() {
            switch (Status) {
                case ApprovalProcessStageStatusEnum.NotStarted:
                    throw new ApprovalDomainException("Cannot approve/reject before the stage starts.");
                case ApprovalProcessStageStatusEnum.Approved:
                case ApprovalProcessStageStatusEnum.Rejected:
                case ApprovalProcessStageStatusEnum.Canceled:
                    throw new ApprovalDomainException("Cannot approve/reject. The stage has already finished.");
            }
        }

        /// <summary>
        /// Only a Processing stage can be canceled; NotStarted or finished stages throw.
        /// </summary>
        internal void Cancel() {
            if (Status != ApprovalProcessStageStatusEnum.Processing)
                throw new ApprovalDomainException("Cannot cancel a stage that is not processing");

            _status = ApprovalProcessStageStatusEnum.Canceled;
            resetPendingResponses();
        }

        protected override IEnumerable<object> GetIdentityComponents() {
            yield return Id;
        }
    }

    /// <summary>
    /// Stage ids are plain ints; the second Of copies a stage definition's id value.
    /// </summary>
    public class ApprovalProcessStageId : TypedIdValueBase<int> {
        private ApprovalProcessStageId(int value) : base(value) {
        }

        public static ApprovalProcessStageId Of(int value) {
            return new ApprovalProcessStageId(value);
        }

        public static ApprovalProcessStageId Of(ApprovalStageDefinitionId approvalStageDefinitionId) {
            return new ApprovalProcessStageId(approvalStageDefinitionId.Value);
        }
    }
}
