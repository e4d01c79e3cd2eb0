/*
 * Exercises PublishApprovalPolicyCommandHandler against an in-memory PolicyStore whose Log lists
 * the writes made ("Add id", "Update id") and whose Items holds the stored policies by id. The
 * same store also backs the ApprovalPolicyIdentityService, so a republish finds policies added
 * earlier in the same test. stage() builds stage DTOs and publish() sends them for tenant 1 with
 * one approvable item type. xUnit creates a new instance for each test, so every test starts with
 * an empty store.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Approvals.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class PublishApprovalPolicyCommandHandlerTests
    {
        private readonly PolicyStore _store = new PolicyStore();
        private readonly PublishApprovalPolicyCommandHandler _handler;

        public PublishApprovalPolicyCommandHandlerTests()
        {
            _handler = new PublishApprovalPolicyCommandHandler(_store, new ApprovalPolicyIdentityService(_store),
                new DefaultApproverRequirementFactory());
        }

        /// <summary>
        /// A null id means a new stage, and an existing id resends that stage; Params gets an entry
        /// only when a key is given. For example, stage(null, "Stage 1", 1, "FallbackApproverId",
        /// 7) gives type 1 with Params["FallbackApproverId"] = 7, which the first test expects to
        /// become an ApproveByManagerRequirement with fallback approver 7.
        /// </summary>
        private static ApprovalStageDefinitionDto stage(int? id, string name, int type, string key = null, int value = 0)
        {
            var requirement = new ApproverRequirementDto { Type = type };
            if (key != null) requirement.Params[key] = value;
            return new ApprovalStageDefinitionDto { Id = id, Name = name, ApproverRequirements = new List<ApproverRequirementDto> { requirement } };
        }

        /// <summary>
        /// A null policyId publishes a new policy, and a value republishes that policy; the tenant
        /// and item type never change here.
        /// </summary>
        private Task<int> publish(int? policyId, string name, params ApprovalStageDefinitionDto[] stages) =>
            _handler.Handle(new PublishApprovalPolicyCommand(1, policyId, name, null, stages, new[] { "PROVISION_RESOURCE_REQUEST" }), default);

        [Fact]
        public async Task ANewPolicyIsAddedPublishedWithItsStagesAndItemTypes()
        {
            var id = await publish(null, "Manager and admin", stage(null, "Stage 1", 1, "FallbackApproverId", 7), stage(null, "Stage 2", 2));

            var policy = _store.Items[id];
            // A single Add and no Update: publishing a new policy writes to the store once.
            Assert.Equal(new[] { "Add " + id }, _store.Log);
            Assert.False(policy.InDraftMode);
            Assert.Equal(new[] { "Stage 1", "Stage 2" }, policy.StageDefinitions.Select(x => x.Name));
            var manager = Assert.IsType<ApproveByManagerRequirement>(policy.StageDefinitions.First().Approvers.Single());
            Assert.Equal(ApproverId.Of(7), manager.FallbackApproverId);
            Assert.Equal(new[] { ApprovableItemType.Of("PROVISION_RESOURCE_REQUEST") }, policy.AppliesTo);
        }

        [Fact]
        public async Task RepublishingKeepsOnlyTheStagesSentAgainAndUpdatesThePolicy()
        {
            var id = await publish(null, "Two stages", stage(null, "Stage 1", 2), stage(null, "Stage 2", 2));
            // The stored stage's id is captured so the republish can send Stage 1 under that same
            // id.
            var firstStageId = _store.Items[id].StageDefinitions.First().Id.Value;

            // Stage 1 is resent with type 3 and an ApproverId, Stage 2 is left out, and Stage 3 is
            // new. The assertions expect Stage 2 to be gone and Stage 1 to keep its id while
            // taking a SpecificPersonApproverRequirement.
            await publish(id, "Renamed", stage(firstStageId, "Stage 1", 3, "ApproverId", 9), stage(null, "Stage 3", 2));

            var policy = _store.Items[id];
            Assert.Equal("Update " + id, _store.Log.Last());
            Assert.Equal("Renamed", policy.Name);
            Assert.Equal(new[] { "Stage 1", "Stage 3" }, policy.StageDefinitions.Select(x => x.Name));
            Assert.Equal(firstStageId, policy.StageDefinitions.First().Id.Value);
            Assert.IsType<SpecificPersonApproverRequirement>(policy.StageDefinitions.First().Approvers.Single());
            Assert.False(policy.InDraftMode);
        }

        // A stage sent again under its id takes the new name.
        [Fact]
        public async Task RepublishingAStageUnderItsIdRenamesIt()
        {
            var id = await publish(null, "Policy", stage(null, "Stage 1", 2));
            var stageId = _store.Items[id].StageDefinitions.Single().Id.Value;

            await publish(id, "Policy", stage(stageId, "Managers", 2));

            Assert.Equal("Managers", _store.Items[id].StageDefinitions.Single().Name);
        }

        [Fact]
        public async Task AnUnknownPolicyIdIsRefused()
        {
            await Assert.ThrowsAsync<ResourceMissingException>(() => publish(999, "Policy", stage(null, "Stage 1", 2)));
            // An empty log shows nothing was written before the refusal.
            Assert.Empty(_store.Log);
        }

        // A policy of another tenant is refused as missing, not drafted anew.
        [Fact]
        public async Task Handle_RefusesAsMissingWhenThePolicyBelongsToAnotherTenant()
        {
            var id = await publish(null, "Tenant 1 policy", stage(null, "Stage 1", 2));

            // Tenant 2 asks for the id that was added under tenant 1, with no item types.
            await Assert.ThrowsAsync<ResourceMissingException>(() => _handler.Handle(
                new PublishApprovalPolicyCommand(2, id, "Taken over", null, new[] { stage(null, "Stage 1", 2) }, new string[0]), default));
            // The log still holds only the first Add, and the stored name is unchanged.
            Assert.Equal(new[] { "Add " + id }, _store.Log);
            Assert.Equal("Tenant 1 policy", _store.Items[id].Name);
        }
    }
}
