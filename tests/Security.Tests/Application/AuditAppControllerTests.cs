/*
 * Checks that GetRowInformationAsync answers Unauthorized for an audit row whose OrganizationId is
 * another tenant's guid, even though the caller holds GlobalRead. The mocks chain together: the
 * factory hands out a security context whose permissions for database id 4 are GlobalRead, the
 * tenant service maps database id 4 to the caller's own guid, and the audit service returns row 12
 * with a fresh guid.
 */
using System;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Results;
using MivaVex.SecurityManager.Application.ApiControllers;
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Implementations;
using Moq;
using Xunit;

namespace Security.Tests.Application
{
    public class AuditAppControllerTests
    {
        // A row looked up by its int id is shown only when it belongs to the tenant whose permissions
        // are checked, so global read in one's own tenant does not open another tenant's row.
        [Fact]
        public async Task GetRowInformationAsync_RefusesARowOfAnotherTenant()
        {
            var ownTenantGuid = Guid.NewGuid();
            var auditService = new Mock<IAuditService>();
            auditService.Setup(s => s.GetRowDetailsByIntId<AuditData>(12, It.IsAny<CancellationToken>()))
                .Returns(new[] { new AuditRowDetailsDTO { PropertyName = "OrganizationId", Value = Guid.NewGuid().ToString() } });
            var securityContext = new Mock<IPointSecurityContext>();
            securityContext.Setup(c => c.GetBasePermissions(4)).Returns(new PointUserPermissionsBase { PointRolePermissions = PointRBSBasePermissionsEnum.GlobalRead });
            var securityContextFactory = new Mock<IPointSecurityContextFactory>();
            securityContextFactory.Setup(f => f.CreateSecurityContext(It.IsAny<IPrincipal>())).Returns(securityContext.Object);
            var tenantService = new Mock<ITenantService>();
            tenantService.Setup(t => t.GetTenantByDatabaseId(4)).ReturnsAsync(new TenantInfo { DatabaseId = 4, TenantId = ownTenantGuid });
            var controller = new AuditAppController(auditService.Object, Mock.Of<IAuditSecurityService>(), Mock.Of<IUnifiedGroupsRepository>(),
                securityContextFactory.Object, tenantService.Object) { User = new ClaimsPrincipal() };

            // The id "12" is a string that must match the int 12 the audit service mock expects,
            // and TenantId 4 ties the request to the permissions and tenant lookup set up above.
            var result = await controller.GetRowInformationAsync("12", new AuditDetailDto { TenantId = 4, TenantGuid = ownTenantGuid });

            Assert.IsType<UnauthorizedResult>(result);
        }
    }
}
