/*
 * Checks that UnifiedGroupsController will not publish a sync command for a group stored under a
 * tenant other than the route's. The caller holds global read only in tenant 1, the group's stored
 * tenant is 2, and the command bus is a mock whose Publish calls are counted.
 */
using System.Net;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Results;
using MivaVex.SecurityManager.Application.ApiControllers;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.Business.LoadingStateService;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Moq;
using Xunit;

namespace Security.Tests.Application
{
    public class UnifiedGroupsControllerTests
    {
        // A sync is published only for a group of the route's tenant; global read in tenant 1 does not
        // let the caller sync a group of tenant 2.
        [Fact]
        public async Task SyncGroup_IsForbiddenForAGroupOfAnotherTenant()
        {
            var securityContext = new Mock<IPointSecurityContext>();
            // Only tenant 1 is set up; for any other tenant a loose Moq mock answers null for this
            // call.
            securityContext.Setup(c => c.GetGroupPermissions(1)).Returns(PointUserGroupPermissions.GetGlobalReadPermissions());
            var securityContextFactory = new Mock<IPointSecurityContextFactory>();
            securityContextFactory.Setup(f => f.CreateSecurityContext(It.IsAny<IPrincipal>())).Returns(securityContext.Object);
            var groupsRepository = new Mock<IUnifiedGroupsRepository>();
            // Group 5 is stored under tenant 2, not the route's tenant 1.
            groupsRepository.Setup(r => r.GetUnifiedGroupByIdAsync(5, It.IsAny<CancellationToken>())).ReturnsAsync(new UnifiedGroupData { TenantID = 2 });
            var commandBus = new Mock<ICommandBus>();
            // Dependencies the action does not touch are given as bare Mock.Of instances.
            var controller = new UnifiedGroupsController(groupsRepository.Object, commandBus.Object, Mock.Of<IPrincipalService>(), Mock.Of<ILoadingStateService>(),
                Mock.Of<IUserActionHelper>(), securityContextFactory.Object, Mock.Of<IUnifiedGroupManagerFactory>(), Mock.Of<ISecurityGroupsRepository>())
                { User = new ClaimsPrincipal() };

            // Route tenant 1, group 5.
            var result = await controller.SyncGroup(1, 5);

            Assert.Equal(HttpStatusCode.Forbidden, Assert.IsType<StatusCodeResult>(result).StatusCode);
            // No command may be published under any queue name or number, so the cross-tenant
            // check stops the action before the bus.
            commandBus.Verify(b => b.Publish(It.IsAny<ServiceBusCommand>(), It.IsAny<string>(), It.IsAny<int>()), Times.Never);
        }
    }
}
