/*
 * Checks that CreateClientObjectIdentities builds one identity for each database id whose stored
 * path is found. An id whose path comes back empty is dropped without stopping the ids after it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Governance.PermissionManagement;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class ObjectIdentityServiceTests
    {
        [Fact]
        public async Task AnObjectWithNoStoredPathIsSkippedAndTheLaterOnesAreKept()
        {
            var objects = new Mock<ISharePointObjectsRepository>();
            // Id 2 gets an empty path list; the others get a single node in tenant 1 under site
            // 10.
            objects.Setup(x => x.GetPathFromSiteCollection(It.IsAny<int>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync((int id, CancellationToken _) => id == 2 ? new List<SharePointObjectNode>() : new List<SharePointObjectNode> { new SharePointObjectNode { ID = id, TenantID = 1, SiteID = 10 } });
            var sites = new Mock<ISitesRepository>();
            // The site lookup returns nothing, and identities for ids 1 and 3 are still created.
            sites.Setup(x => x.GetAllBasicSiteInfosByIdAsync(1, It.IsAny<CancellationToken>(), null)).ReturnsAsync(new Dictionary<int, SiteInfoBase>());

            var identities = await new ObjectIdentityService(objects.Object, sites.Object).CreateClientObjectIdentities(new List<int> { 1, 2, 3 }, 1);

            // Ids 1 and 3 remain, in their input order.
            Assert.Equal(new int?[] { 1, 3 }, identities.Select(x => x.DatabaseId));
        }
    }
}
