/*
 * Tests TenantService's connect, cached lookup and disconnect with a mocked ITenantRepository; the
 * seven other constructor arguments are null. Each test sets up only the repository calls its path
 * needs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Moq;
using MivaVex.SecurityManager.Base.DTO.Tenant;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Installation;
using MivaVex.SecurityManager.Business.Services.Implementations;
using Xunit;

namespace Security.Tests.Business
{
    public class TenantServiceTests
    {
        /// <summary>
        /// Builds the service around the given repository mock and passes null for all other
        /// dependencies.
        /// </summary>
        private static TenantService create(Mock<ITenantRepository> repository) =>
            new TenantService(repository.Object, null, null, null, null, null, null, null);

        [Fact]
        public async Task OnceATenantExistsAConnectWithoutTheReConsentCodeIsRefused()
        {
            var repository = new Mock<ITenantRepository>();
            // One tenant already exists when the connect is attempted.
            repository.Setup(r => r.GetAll()).ReturnsAsync(new List<TenantInfo> { new TenantInfo { DatabaseId = 1 } });

            Tuple<ConnectedTenantInfo, bool> result = await create(repository).ConnectTenant(new ConnectTenantDTO
            {
                TenantGuid = Guid.NewGuid(),
                PointAuthenticationCode = "not issued"
            });

            // The refusal comes back as no connected tenant, with the flag in Item2 set.
            Assert.Null(result.Item1);
            Assert.True(result.Item2);
        }

        [Fact]
        public void ATenantIsResolvedFromItsSharePointIdOnceAndThenFromTheCache()
        {
            Guid tenantSpId = Guid.NewGuid();
            var repository = new Mock<ITenantRepository>();
            repository.Setup(r => r.GetTenantBySpId(tenantSpId))
                .ReturnsAsync(new TenantInfo { DatabaseId = 7, TenantId = tenantSpId, Title = "Contoso", DomainName = "contoso.com" });
            TenantService service = create(repository);

            // The first call reads the repository and caches the tenant; the second is served from
            // the cache, as the Times.Once check shows.
            service.GetTenantCachedInfo(tenantSpId);
            TenantCachedInfo info = service.GetTenantCachedInfo(tenantSpId);

            Assert.Equal(7, info.DatabaseId);
            Assert.Equal("Contoso", info.Title);
            Assert.Equal("contoso.com", info.DomainName);
            repository.Verify(r => r.GetTenantBySpId(tenantSpId), Times.Once);
        }

        [Theory]
        [InlineData(true, "Tenant has been successfully disconnected.")]
        [InlineData(false, "Error occurred while trying to disconnect tenant.")]
        public async Task ADisconnectSucceedsOnlyWhenTheTenantIsMarkedForDeletion(bool markedForDeletion, string message)
        {
            Guid tenantGuid = Guid.NewGuid();
            var repository = new Mock<ITenantRepository>();
            // The repository method is spelled DisconectTenant, and the MarkedForDeletion value of
            // the tenant it returns decides success.
            repository.Setup(r => r.DisconectTenant(tenantGuid)).ReturnsAsync(new TenantInfo { MarkedForDeletion = markedForDeletion });

            TenantDisconnectDTO result = await create(repository).DisconnectTenant(tenantGuid);

            Assert.Equal(markedForDeletion, result.IsSuccessfullyDisconnected);
            // Each outcome carries its own fixed message text.
            Assert.Equal(message, result.Message);
        }
    }
}
