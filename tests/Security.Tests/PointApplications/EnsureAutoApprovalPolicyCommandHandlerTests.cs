/*
 * Checks that ensuring the auto-approval policy twice for tenant 1 returns the same id, while
 * tenant 2 gets its own. The PolicyStore serves as both the repository and the identity service's
 * source.
 */
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.EnsureAutoApprovalPolicy;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class EnsureAutoApprovalPolicyCommandHandlerTests
    {
        [Fact]
        public async Task EachTenantGetsOneAutoApprovalPolicy()
        {
            var store = new PolicyStore();
            var handler = new EnsureAutoApprovalPolicyCommandHandler(new ApprovalPolicyIdentityService(store), store);

            var first = await handler.Handle(new EnsureAutoApprovalPolicyCommand(1), default);
            var again = await handler.Handle(new EnsureAutoApprovalPolicyCommand(1), default);
            var otherTenant = await handler.Handle(new EnsureAutoApprovalPolicyCommand(2), default);

            Assert.Equal(first, again);
            Assert.NotEqual(first, otherTenant);
            // Only two Adds are logged, so the repeated call for tenant 1 stored nothing new.
            Assert.Equal(new[] { "Add " + first, "Add " + otherTenant }, store.Log);
            Assert.True(store.Items[first].IsAutoApprovePolicy);
        }
    }
}
