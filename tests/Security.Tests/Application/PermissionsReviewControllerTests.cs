/*
 * Checks that enabling or disabling permissions review policies through the controller hands the
 * policy service a state change, and the notifier service an initial state, both built from the
 * caller and their tenant. The authentication context gives a tenant GUID. The tenant service maps
 * that GUID to DatabaseId 4. The security context returns user 9 of tenant 4. A real
 * UserActionHelper creates the progress notifier through the mocked notifier service. Callbacks on
 * the notifier service and the policy service capture what they receive, so the assertions run
 * after the controller call returns.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Application.ApiControllers;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities.UserActions;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;
using Moq;
using Xunit;

namespace Security.Tests.Application
{
    public class PermissionsReviewControllerTests
    {
        /// <summary>
        /// Each row pairs the action with the job type the notifier state must carry: true runs
        /// Enable and expects EnablePermissionsReviewPolicy, false runs Disable and expects
        /// DisablePermissionsReviewPolicy.
        /// </summary>
        [Theory]
        [InlineData(true, ProgressJobTypeEnum.EnablePermissionsReviewPolicy)]
        [InlineData(false, ProgressJobTypeEnum.DisablePermissionsReviewPolicy)]
        public async Task EnableOrDisablePolicies_RunsTheStateChangeAsTheCurrentUsersActionOfTheirTenant(bool enable, ProgressJobTypeEnum jobType)
        {
            var tenantGuid = Guid.NewGuid();
            var securityContext = new Mock<IPointSecurityContext>();
            // Only GetUser(4) is set up, the same value as the DatabaseId below; the EditedById 9
            // assertion needs the lookup to go through that argument.
            securityContext.Setup(c => c.GetUser(4)).Returns(new UserDto { Id = 9, TenantId = 4 });
            var securityContextFactory = new Mock<IPointSecurityContextFactory>();
            // The factory returns the same context for any principal, so the controller and
            // UserActionHelper both see user 9.
            securityContextFactory.Setup(f => f.CreateSecurityContext(It.IsAny<System.Security.Principal.IPrincipal>())).Returns(securityContext.Object);
            var tenantService = new Mock<ITenantService>();
            tenantService.Setup(t => t.GetTenantCachedInfo(tenantGuid)).Returns(new TenantCachedInfo { DatabaseId = 4 });
            ProgressNotifierInitialState notifierState = null;
            var notifierService = new Mock<IUserActionsProgressNotifierService>();
            // Keeps the state UserActionHelper builds for the notifier and returns a bare mocked
            // notifier.
            notifierService.Setup(n => n.CreateProgressNotifier(It.IsAny<ProgressNotifierInitialState>()))
                .Callback<ProgressNotifierInitialState>(s => notifierState = s).Returns(Mock.Of<IProgressNotifier>());
            ChangePoliciesStateDTO stateChange = null;
            var policyService = new Mock<IPermissionsReviewPolicyService>();
            // Keeps the DTO and returns a completed task so the controller's await finishes at
            // once.
            policyService.Setup(p => p.SetPermissionsReviewPoliciesState(It.IsAny<ChangePoliciesStateDTO>(), It.IsAny<IProgressNotifier>()))
                .Callback<ChangePoliciesStateDTO, IProgressNotifier>((dto, _) => stateChange = dto).Returns(Task.CompletedTask);
            // The helper is real rather than mocked, so the notifier state it builds from the
            // security context is what gets checked; the log and task repositories are bare mocks.
            var userActionHelper = new UserActionHelper(notifierService.Object, securityContextFactory.Object, Mock.Of<IUserActionLogsRepository>(), Mock.Of<ITaskRepository>());
            // User is an empty ClaimsPrincipal so there is a principal to pass to the factory,
            // whose setup accepts any.
            var controller = new PermissionsReviewController(securityContextFactory.Object, policyService.Object, tenantService.Object,
                userActionHelper, Mock.Of<ISettingsService>(), Mock.Of<ICommandBus>()) { User = new ClaimsPrincipal() };
            // Mock.Of with a predicate makes TenantGuid return tenantGuid, the key the tenant
            // service is set up for.
            var authenticationContext = Mock.Of<IPointAuthenticationContext>(a => a.TenantGuid == tenantGuid);
            // DatabaseIds should come back as PolicyIds, and Url as the notifier's OriginUrl.
            var policies = new MultiplePermissionReviewPoliciesDTO { DatabaseIds = new List<int> { 2, 3 }, Url = "/policies" };

            if (enable)
            {
                await controller.EnablePermissionsReviewPolicies(policies, authenticationContext);
            }
            else
            {
                await controller.DisablePermissionsReviewPolicies(policies, authenticationContext);
            }

            Assert.Equal(enable, stateChange.IsEnabled);
            Assert.Equal(new[] { 2, 3 }, stateChange.PolicyIds);
            // Tenant 4 comes from TenantCachedInfo.DatabaseId and editor 9 from the user the
            // security context returns.
            Assert.Equal(4, stateChange.TenantId);
            Assert.Equal(9, stateChange.EditedById);
            Assert.Equal(jobType, notifierState.Type);
            Assert.Equal(4, notifierState.TenantId);
            Assert.Equal("/policies", notifierState.OriginUrl);
        }
    }
}
