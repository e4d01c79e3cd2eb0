/*
 * Checks the ApprovalRequest state machine through its public methods. Each test starts from
 * startTwoStageRequest, which defines and publishes a two-stage policy with stub id and resolver
 * services. It then starts a request under that policy, so the request begins Processing with
 * stage 1 active. The tests drive Approve, Reject and CancelApprovalRequest and check the status
 * and active stage. They also check the completion event in DomainEvents and which calls are
 * refused with ApprovalDomainException or with a BrokenBusinessRuleException naming the broken
 * rule.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.ApprovalRequests.Events;
using MivaVex.Point.Approvals.Domain.Exceptions;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Domain.SeedWork;
using Xunit;

namespace Security.Tests.PointDomain
{
    public class ApprovalRequestTests
    {
        /// <summary>
        /// Requester 7 owns every request built here, and the cancel tests compare other requester
        /// ids against it.
        /// </summary>
        private static readonly RequesterId Requester = RequesterId.Of(7);

        /// <summary>
        /// NextPolicyId always answers 1, while NextStageDefinitionId counts up from 1. The two
        /// stages defined with one instance therefore get ids 1 and 2.
        /// </summary>
        private class StageIds : IApprovalPolicyIdentityService
        {
            private int _next;
            public ApprovalPolicyId NextPolicyId() => ApprovalPolicyId.Of(1);
            public ApprovalStageDefinitionId NextStageDefinitionId() => ApprovalStageDefinitionId.Of(++_next);
        }

        /// <summary>
        /// Resolves each requirement to the one approver it names. A requirement of any other type
        /// fails the cast.
        /// </summary>
        private class SpecificPersonResolver : IApproverResolutionService
        {
            public Task<IEnumerable<ApproverId>> Resolve(TenantId tenantId, RequesterId requesterId,
                ApproverRequirement requirement) =>
                Task.FromResult<IEnumerable<ApproverId>>(new[] { ((SpecificPersonApproverRequirement) requirement).ApproverId });
        }

        // A request under a published policy of two stages: approver 10 decides stage 1, approver 20 stage 2.
        private static ApprovalRequest startTwoStageRequest()
        {
            var policy = new ApprovalPolicy(ApprovalPolicyId.Of(1), TenantId.Of(1), 1, "Two stages", null);
            var ids = new StageIds();
            policy.DefineNewStage(ids, "First", null, new[] { new SpecificPersonApproverRequirement(ApproverId.Of(10)) });
            policy.DefineNewStage(ids, "Second", null, new[] { new SpecificPersonApproverRequirement(ApproverId.Of(20)) });
            // Publish runs after both stages are defined, and the request below is started against
            // this published policy.
            policy.Publish(false);

            var request = new ApprovalRequest(ApprovalRequestId.Of(5), TenantId.Of(1), Requester,
                new ApprovableItem(ApprovableItemType.Of("T"), ApprovableItemId.Of(3), "item"));
            // Starting the process resolves each stage's approvers through the stub. That gives
            // approver 10 for stage 1 and approver 20 for stage 2, as the tests rely on.
            request.StartApprovalProcess(policy, new SpecificPersonResolver());
            return request;
        }

        [Fact]
        public void StagesAreApprovedInOrderAndTheLastCompletesTheRequest()
        {
            var request = startTwoStageRequest();
            Assert.Equal(ApprovalRequestStatusEnum.Processing, request.Status);
            Assert.Equal(ApprovalProcessStageId.Of(1), request.ActiveStage.Id);

            // Stage 2 cannot be decided while stage 1 is still open, and only its own approvers may act.
            Assert.Throws<ApprovalDomainException>(() => request.Approve(ApprovalProcessStageId.Of(2), ApproverId.Of(20), ""));
            Assert.Throws<ApprovalDomainException>(() => request.Approve(ApprovalProcessStageId.Of(1), ApproverId.Of(20), ""));

            // Approving the first of two stages does not finish the request. It stays Processing
            // while the active stage moves on to 2.
            request.Approve(ApprovalProcessStageId.Of(1), ApproverId.Of(10), "ok");
            Assert.Equal(ApprovalRequestStatusEnum.Processing, request.Status);
            Assert.Equal(ApprovalProcessStageId.Of(2), request.ActiveStage.Id);

            // Only approving the last stage sets Approved and ResolvedOn and raises the completion
            // event.
            request.Approve(ApprovalProcessStageId.Of(2), ApproverId.Of(20), "ok");
            Assert.Equal(ApprovalRequestStatusEnum.Approved, request.Status);
            Assert.NotNull(request.ResolvedOn);
            // Exactly one ApprovalRequestCompletedEvent is expected. The stage 1 approval must not
            // raise one.
            var completed = Assert.Single(request.DomainEvents.OfType<ApprovalRequestCompletedEvent>());
            Assert.Equal(ApprovalRequestCompletionStatusEnum.Approved, completed.Status);
        }

        [Fact]
        public void ARejectedStageRejectsTheRequestAndRefusesFurtherApproval()
        {
            var request = startTwoStageRequest();

            // Rejecting the first stage ends the whole request at once, even though stage 2 was
            // never reached.
            request.Reject(ApprovalProcessStageId.Of(1), ApproverId.Of(10), "no");

            Assert.Equal(ApprovalRequestStatusEnum.Rejected, request.Status);
            Assert.Equal(ApprovalRequestCompletionStatusEnum.Rejected,
                Assert.Single(request.DomainEvents.OfType<ApprovalRequestCompletedEvent>()).Status);
            // A rejected request refuses approval through the rule CannotApproveNonActiveRequest.
            // The requester can no longer cancel it either.
            var ex = Assert.Throws<BrokenBusinessRuleException>(
                () => request.Approve(ApprovalProcessStageId.Of(2), ApproverId.Of(20), ""));
            Assert.Equal("CannotApproveNonActiveRequest", ex.BrokenRule.BusinessRule.Type);
            Assert.Throws<ApprovalDomainException>(() => request.CancelApprovalRequest(Requester));
        }

        [Fact]
        public void OnlyTheRequesterCancelsAndACanceledRequestCannotBeRejected()
        {
            var request = startTwoStageRequest();

            // Requester 8 did not submit the request, so canceling throws. The real requester 7
            // then succeeds.
            Assert.Throws<ApprovalDomainException>(() => request.CancelApprovalRequest(RequesterId.Of(8)));
            request.CancelApprovalRequest(Requester);

            Assert.Equal(ApprovalRequestStatusEnum.Canceled, request.Status);
            // Canceling also marks the open stage 1 as Canceled. A later reject is refused through
            // CannotRejectNonActiveRequest.
            Assert.Equal(ApprovalProcessStageStatusEnum.Canceled, request.GetStage(ApprovalProcessStageId.Of(1)).Status);
            var ex = Assert.Throws<BrokenBusinessRuleException>(
                () => request.Reject(ApprovalProcessStageId.Of(1), ApproverId.Of(10), ""));
            Assert.Equal("CannotRejectNonActiveRequest", ex.BrokenRule.BusinessRule.Type);
        }

        [Fact]
        public void ACommentOverTheLimitIsRefused()
        {
            var request = startTwoStageRequest();

            // A comment of 2049 characters is over the limit. The refusal must leave the request
            // Processing, so no stage decision is recorded.
            var ex = Assert.Throws<BrokenBusinessRuleException>(
                () => request.Approve(ApprovalProcessStageId.Of(1), ApproverId.Of(10), new string('x', 2049)));

            Assert.Equal("ResolveCommentTooLong", ex.BrokenRule.BusinessRule.Type);
            Assert.Equal(ApprovalRequestStatusEnum.Processing, request.Status);
        }
    }
}
