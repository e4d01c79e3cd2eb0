/*
 * Checks that TasksController refuses a site's last permissions review date to a caller who cannot
 * access that site, with Moq mocks for every dependency. The security context, the site lookup and
 * the action are tied together by ids: site 7 is stored in tenant 4, and tenant 4 is the only
 * tenant the security context has permissions for.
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
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks;
using Moq;
using Xunit;

namespace Security.Tests.Application
{
    public class TasksControllerTests
    {
        // The last review date of a site is given only to a user who can access the site in its tenant.
        [Fact]
        public async Task GetLastPermissionsReviewDate_IsForbiddenWithoutAccessToTheSite()
        {
            // Tenant 4's permissions are a default-constructed PointUserSitePermissions, which the
            // test expects to grant no site access.
            var securityContext = new Mock<IPointSecurityContext>();
            securityContext.Setup(c => c.GetSitePermissions(4)).Returns(new PointUserSitePermissions());
            var securityContextFactory = new Mock<IPointSecurityContextFactory>();
            // Any principal gets this security context, including the empty ClaimsPrincipal set on
            // the controller.
            securityContextFactory.Setup(f => f.CreateSecurityContext(It.IsAny<IPrincipal>())).Returns(securityContext.Object);
            var sitesRepository = new Mock<ISitesRepository>();
            // This lookup is what ties site 7 to tenant 4.
            sitesRepository.Setup(r => r.GetConnectedSiteCollectionByDbId(7, It.IsAny<CancellationToken>())).ReturnsAsync(new SiteInfoLite { DatabaseId = 7, TenantId = 4 });
            var taskService = new Mock<ITaskService>();
            var controller = new TasksController(taskService.Object, securityContextFactory.Object, Mock.Of<ITenantService>(),
                Mock.Of<IUserActionHelper>(), sitesRepository.Object) { User = new ClaimsPrincipal() };

            // Site 7 is the one the repository knows.
            var result = await controller.GetLastPermissionsReviewDate(7, 3);

            Assert.Equal(HttpStatusCode.Forbidden, Assert.IsType<StatusCodeResult>(result).StatusCode);
            // The service is never asked, so the refusal comes before any review date is read.
            taskService.Verify(s => s.GetLastPermissionsReviewDate(It.IsAny<int>(), It.IsAny<int>()), Times.Never);
        }
    }
}
