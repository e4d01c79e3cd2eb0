/*
 * Checks SubmitApprovalRequestCommandHandler with policy and request stores. A published policy
 * with id 1 for tenant 5 is added, with one stage whose only requirement names a specific person.
 * The stub resolver answers each requirement with that person. A command whose first argument is 2
 * must throw ResourceMissingException and add nothing. One with 1 creates a Processing request
 * under the policy's tenant.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Approvals.Application.ApprovalRequests.SubmitApprovalRequest;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class SubmitApprovalRequestCommandHandlerTests
    {
        // Part 006 resolves approvers through the directory; here each specific person approves.
        private class SpecificPeople : IApproverResolutionService
        {
            /// <summary>
            /// The cast assumes every requirement is a SpecificPersonApproverRequirement. Any other
            /// kind of requirement would throw InvalidCastException here.
            /// </summary>
            public Task<IEnumerable<ApproverId>> Resolve(TenantId tenantId, RequesterId requesterId, ApproverRequirement requirement) =>
                Task.FromResult<IEnumerable<ApproverId>>(new[] { ((SpecificPersonApproverRequirement) requirement).ApproverId });
        }

        [Fact]
        public async Task ARequestStartsUnderItsPolicyOrIsRefusedWithoutOne()
        {
            var policies = new PolicyStore();
            var requests = new RequestStore();
            var policy = new ApprovalPolicy(ApprovalPolicyId.Of(1), TenantId.Of(5), 1, "Policy", null);
            policy.DefineNewStage(new ApprovalPolicyIdentityService(policies), "Stage 1", null,
                new[] { new SpecificPersonApproverRequirement(ApproverId.Of(10)) });
            // Publish runs before the policy is stored, so the handler only ever looks up a
            // published policy.
            policy.Publish(false);
            policies.Add(policy);
            var handler = new SubmitApprovalRequestCommandHandler(requests, policies, new ApprovalRequestIdentityService(requests), new SpecificPeople());

            // The failed submission must leave the request store empty, so nothing is saved before
            // the lookup fails.
            await Assert.ThrowsAsync<ResourceMissingException>(() =>
                handler.Handle(new SubmitApprovalRequestCommand(2, 7, "PROVISION_RESOURCE_REQUEST", 3, "Team A"), default));
            Assert.Empty(requests.Items);

            var id = await handler.Handle(new SubmitApprovalRequestCommand(1, 7, "PROVISION_RESOURCE_REQUEST", 3, "Team A"), default);

            var request = requests.Items[id];
            // The tenant is expected to be 5 although no argument of the command carries 5, so the
            // handler takes the tenant from the policy.
            Assert.Equal(TenantId.Of(5), request.TenantId);
            Assert.Equal(ApprovalRequestStatusEnum.Processing, request.Status);
            Assert.Equal("Team A", request.ApprovableItem.Name);
        }
    }
}
