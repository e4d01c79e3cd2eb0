/*
 * Builds a two-stage published approval policy, maps it onto a fresh EF row with
 * ApprovalPolicyMapper, maps that row back, and checks both the row and the reloaded policy. The
 * StageIds service hands out decreasing stage ids, so the test can tell whether stages are
 * restored by id rather than in the order they were defined.
 */
using System.Linq;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Approvals.Infrastructure.Database.Repositories;
using Xunit;
using EfApprovalPolicy = MivaVex.SecurityManager.DataLayer.ApprovalPolicy;

namespace Security.Tests.PointInfrastructure
{
    public class ApprovalPolicyMapperTests
    {
        private class StageIds : IApprovalPolicyIdentityService
        {
            /// <summary>
            /// Starts at 20 and is pre-decremented, so the first stage defined gets id 19 and the
            /// second gets 18.
            /// </summary>
            private int _next = 20;
            public ApprovalPolicyId NextPolicyId() => ApprovalPolicyId.Of(1);
            public ApprovalStageDefinitionId NextStageDefinitionId() => ApprovalStageDefinitionId.Of(--_next);
        }

        [Fact]
        public void APolicyComesBackFromItsRowsWithItsStagesAndApprovers()
        {
            var policy = new ApprovalPolicy(ApprovalPolicyId.Of(5), TenantId.Of(2), 1, "Two stages", "For teams");
            var ids = new StageIds();
            policy.DefineNewStage(ids, "First", "Person and admin",
                new ApproverRequirement[] { new SpecificPersonApproverRequirement(ApproverId.Of(10)), new ApproveByPointAdminRequirement() });
            policy.DefineNewStage(ids, "Second", null, new ApproverRequirement[] { new ApproveByManagerRequirement(ApproverId.Of(5)) });
            policy.Publish(false);
            var mapper = new ApprovalPolicyMapper(PointRows.UnitOfWork());

            var row = new EfApprovalPolicy();
            mapper.MapToEfDto(policy, row);
            var loaded = mapper.MapToDomainEntity(row);

            Assert.All(row.ApprovalStageDefinitions, x => Assert.Equal(5, x.PolicyId));
            // The admin requirement names no principal, so its row stores null after the specific
            // person's 10, in definition order.
            Assert.Equal(new int?[] { 10, null }, row.ApprovalStageDefinitions.Single(x => x.Name == "First").ApprovalStageRequirements.Select(x => x.PrincipalId));
            Assert.Equal(("Two stages", "For teams", false, 2), (loaded.Name, loaded.Description, loaded.InDraftMode, loaded.TenantId.Value));
            // Stages come back in the order of their ids: the second stage took the lower one.
            Assert.Equal(new[] { "Second", "First" }, loaded.StageDefinitions.Select(x => x.Name));
            // Collections compare element by element, so the First stage's requirements must
            // survive the round trip as equal values.
            Assert.Equal(policy.StageDefinitions.Single(x => x.Name == "First").Approvers, loaded.StageDefinitions.Single(x => x.Name == "First").Approvers);
            // After reload, First() is the "Second" stage, and its manager requirement must keep
            // fallback approver 5.
            Assert.Equal(ApproverId.Of(5), Assert.IsType<ApproveByManagerRequirement>(loaded.StageDefinitions.First().Approvers.Single()).FallbackApproverId);
        }
    }
}
