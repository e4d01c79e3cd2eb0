/*
 * Checks how PolicyActionManagerBase decides whether a user may run a policy action on a
 * violation. RecordingActionManager refuses every resource-level check and records the context it
 * runs under. create sets up mocks for user 5 and violation 7 with the given user task and global
 * permissions. With GlobalWrite and no task, the action runs under the user's own context. With no
 * permissions, it throws PolicyViolationForbiddenException and nothing runs.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Exceptions.Policies;
using MivaVex.SecurityManager.Business.Policies.Actions;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.SPO.Authentication;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class PolicyActionManagerBaseTests
    {
        private class RecordingActionManager : PolicyActionManagerBase<PolicyBaseActionDTO>
        {
            public IPointSecurityContext UsedContext { get; private set; }

            public RecordingActionManager(IPointSecurityContextFactory factory, IPolicyEnforcementRepository repository)
                : base(new PolicyActionParameters(new PointServiceUser()), factory, repository, Mock.Of<IPolicyActionProgressNotifierService>())
            {
            }

            /// <summary>
            /// Always false, so resource rights never allow the action and the outcome rests on the
            /// task lookup and the global permissions.
            /// </summary>
            protected override Task<bool> userHasPermissionsForResource(PolicyBaseActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext pointUserSecurityContext)
            {
                return Task.FromResult(false);
            }

            /// <summary>
            /// Records the context instead of acting, so the tests can see whether the action ran
            /// and under whose rights.
            /// </summary>
            protected override Task executeInternalAction(PolicyBaseActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext actionContext, IPointAuthenticationContext authContext)
            {
                UsedContext = actionContext;
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// userTaskId is what the repository returns for violation 7 and user 5; both tests pass
        /// null, so no task is found.
        /// </summary>
        private static (RecordingActionManager manager, IPointSecurityContext userContext) create(int? userTaskId, PointRBSBasePermissionsEnum permissions)
        {
            var userContext = new Mock<IPointSecurityContext>();
            // Every id returns the same user, whose id 5 matches the task lookup set up below.
            userContext.Setup(c => c.GetUser(It.IsAny<int>())).Returns(new UserDto { Id = 5, Name = "user" });
            userContext.Setup(c => c.GetBasePermissions(It.IsAny<int>())).Returns(new PointUserPermissionsBase { PointRolePermissions = permissions });
            var factory = new Mock<IPointSecurityContextFactory>();
            factory.Setup(f => f.CreateSecurityContext(It.IsAny<IPointUser>())).Returns(userContext.Object);
            var repository = new Mock<IPolicyEnforcementRepository>();
            repository.Setup(r => r.GetUserTaskForPolicyViolation(7, 5)).ReturnsAsync(userTaskId);
            // The violation lookup answers only for id 7, which both tests use.
            repository.Setup(r => r.GetPolicyViolation(7)).ReturnsAsync(new PolicyViolationInfo { Id = 7 });
            return (new RecordingActionManager(factory.Object, repository.Object), userContext.Object);
        }

        [Fact]
        public async Task ExecuteUserAction_RunsWithTheUsersOwnRightsWhenTheyHaveGlobalWriteAccess()
        {
            var (manager, userContext) = create(null, PointRBSBasePermissionsEnum.GlobalWrite);

            await manager.ExecuteUserAction(new PolicyBaseActionDTO { TenantId = 1, PolicyViolationId = 7 });

            // The context passed to the action is the same object the factory built for the user.
            Assert.Same(userContext, manager.UsedContext);
        }

        [Fact]
        public async Task ExecuteUserAction_IsForbiddenWithoutATaskOrGlobalWriteAccess()
        {
            var (manager, _) = create(null, PointRBSBasePermissionsEnum.None);

            await Assert.ThrowsAsync<PolicyViolationForbiddenException>(() => manager.ExecuteUserAction(new PolicyBaseActionDTO { TenantId = 1, PolicyViolationId = 7 }));
            // The exception comes before executeInternalAction, so no context was recorded.
            Assert.Null(manager.UsedContext);
        }
    }
}
