/*
 * Checks that SpecificSiteTargetManager keeps only those requested sites that are Alive and have a
 * SharePoint object id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Tasks.Targeting.Implementations;
using MivaVex.SecurityManager.Business.Tasks.Targeting.Options;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class SpecificSiteTargetManagerTests
    {
        [Fact]
        public async Task GetSiteIds_TargetsOnlyLiveSitesThatHaveASharePointObject()
        {
            var sitesRepository = new Mock<ISitesRepository>();
            // The repository returns all three sites whatever ids it is asked for, so the
            // filtering seen below is the manager's own.
            sitesRepository.Setup(r => r.GetConnectedSiteCollectionByDbId(It.IsAny<IEnumerable<int>>())).Returns(new List<SiteInfoLite>
            {
                new SiteInfoLite { DatabaseId = 1, State = SiteStateEnum.Alive, SharePointObjectID = 11 },
                new SiteInfoLite { DatabaseId = 2, State = SiteStateEnum.Archived, SharePointObjectID = 12 },
                new SiteInfoLite { DatabaseId = 3, State = SiteStateEnum.Alive, SharePointObjectID = null }
            });

            var siteIds = await new SpecificSiteTargetManager(sitesRepository.Object)
                .GetSiteIds(new SpecificSiteTargetOptions { SiteIds = new List<int> { 1, 2, 3 } });

            // Site 2 drops out as Archived and site 3 for its null SharePointObjectID. The result
            // holds database ids, so it is 1 rather than 11.
            Assert.Equal(new[] { 1 }, siteIds.ToArray());
        }
    }
}
