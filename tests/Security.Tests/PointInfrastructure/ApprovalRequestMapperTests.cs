/*
 * Round-trips approval requests through ApprovalRequestMapper. The request helper builds a
 * two-stage published policy and starts a request on it, using a resolver that returns each
 * specific person's own approver. The tests then map that request to an EF row and back. They
 * check that responses carry the request id and that stage statuses and the active stage survive.
 * They also check that a loaded request saved again keeps its policy id, and that item types other
 * than provisioning requests are refused when the row is written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Approvals.Infrastructure.Database.Repositories;
using Xunit;
using EfApprovalRequest = MivaVex.SecurityManager.DataLayer.ApprovalRequest;

namespace Security.Tests.PointInfrastructure
{
    public class ApprovalRequestMapperTests
    {
        private class StageIds : IApprovalPolicyIdentityService
        {
            /// <summary>
            /// Starts at 0 and is pre-incremented, so the two stages get ids 1 and 2 in definition
            /// order.
            /// </summary>
            private int _next;
            public ApprovalPolicyId NextPolicyId() => ApprovalPolicyId.Of(1);
            public ApprovalStageDefinitionId NextStageDefinitionId() => ApprovalStageDefinitionId.Of(++_next);
        }

        private class SpecificPersonResolver : IApproverResolutionService
        {
            /// <summary>
            /// The helper's policy uses only SpecificPersonApproverRequirement, so the cast holds
            /// for every requirement it is given.
            /// </summary>
            public Task<IEnumerable<ApproverId>> Resolve(TenantId tenantId, RequesterId requesterId, ApproverRequirement requirement) =>
                Task.FromResult<IEnumerable<ApproverId>>(new[] { ((SpecificPersonApproverRequirement) requirement).ApproverId });
        }

        /// <summary>
        /// Each call builds a new policy and StageIds, so stage ids start again at 1; the item id
        /// is always 3, and the caller chooses the item type.
        /// </summary>
        private static ApprovalRequest request(string itemType)
        {
            var policy = new ApprovalPolicy(ApprovalPolicyId.Of(1), TenantId.Of(1), 1, "Two stages", null);
            var ids = new StageIds();
            policy.DefineNewStage(ids, "First", null, new[] { new SpecificPersonApproverRequirement(ApproverId.Of(10)) });
            policy.DefineNewStage(ids, "Second", null, new[] { new SpecificPersonApproverRequirement(ApproverId.Of(20)) });
            policy.Publish(false);
            var request = new ApprovalRequest(ApprovalRequestId.Of(5), TenantId.Of(1), RequesterId.Of(7),
                new ApprovableItem(ApprovableItemType.Of(itemType), ApprovableItemId.Of(3), "Team A"));
            request.StartApprovalProcess(policy, new SpecificPersonResolver());
            return request;
        }

        [Fact]
        public void ARequestComesBackFromItsRowsWithItsStagesAndResponses()
        {
            var approved = request("PROVISION_RESOURCE_REQUEST");
            // Stage 1 has the single approver 10, so this approval is expected to complete that
            // stage and move processing on to stage 2.
            approved.Approve(ApprovalProcessStageId.Of(1), ApproverId.Of(10), "ok");
            var mapper = new ApprovalRequestMapper(PointRows.UnitOfWork());

            var row = new EfApprovalRequest();
            mapper.MapToEfDto(approved, row);
            var loaded = mapper.MapToDomainEntity(row);

            // For this item type, the item id 3 lands in the row's provisioning-request column.
            Assert.Equal(3, row.RequestItem_ProvisionResourceRequestId);
            Assert.All(row.ApprovalRequestProcessStages.SelectMany(x => x.ApprovalRequestResponses), x => Assert.Equal(5, x.RequestId));
            // The request as a whole stays Processing, because stage 2 is still waiting for
            // approver 20.
            Assert.Equal((ApprovalRequestStatusEnum.Processing, "Team A", 3), (loaded.Status, loaded.ApprovableItem.Name, (int)loaded.ApprovableItem.Identifier.Value));
            Assert.Equal(new[] { ApprovalProcessStageStatusEnum.Approved, ApprovalProcessStageStatusEnum.Processing }, loaded.Stages.Select(x => x.Status).ToArray());
            var response = loaded.Stages.First().Responses.Single();
            Assert.Equal((ApproverResponseStatusEnum.Approved, "ok"), (response.Status, response.Comment));
            Assert.Equal(ApprovalProcessStageId.Of(2), loaded.ActiveStage.Id);
        }

        [Fact]
        public void ALoadedRequestSavedAgainKeepsItsPolicy()
        {
            var mapper = new ApprovalRequestMapper(PointRows.UnitOfWork());
            var row = new EfApprovalRequest();
            mapper.MapToEfDto(request("PROVISION_RESOURCE_REQUEST"), row);

            var loaded = mapper.MapToDomainEntity(row);
            // Writes the loaded request back onto the same row; the policy id 1 must come through
            // unchanged.
            mapper.MapToEfDto(loaded, row);

            Assert.Equal(1, row.PolicyId);
        }

        [Fact]
        public void OnlyProvisioningRequestsAreStored()
        {
            var mapper = new ApprovalRequestMapper(PointRows.UnitOfWork());

            // Building and starting a request with type OTHER succeeds inside the helper; only
            // MapToEfDto is expected to throw.
            Assert.Throws<System.NotSupportedException>(() => mapper.MapToEfDto(request("OTHER"), new EfApprovalRequest()));
        }
    }
}
