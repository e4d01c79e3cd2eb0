/*
 * Checks that the extended site-content tree report, given tenant 7, site collection 4 and no
 * chosen SharePoint object, starts from the collection's root object (id 40, type id 1). It must
 * ask the activity client for that object with ObjectTypeEnum.Site. The mocks mirror the lookups
 * in order: tenant id to tenant GUID, GUID to a configured client, collection 4 to root id 40, id
 * 40 to its object data, and 40 to an empty mapped structure. The report is expected to end in
 * EmptyReport state with the site-typed call made.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.Point.Voyager.Enums;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Reports.Voyager;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class TreeSiteContentExtendedReportTests
    {
        /// <summary>
        /// With no object chosen the tree starts at the site collection's root object (type 1);
        /// its activity is asked for as a site instead of failing on an unknown type.
        /// </summary>
        [Fact]
        public async Task LoadReportData_QueriesSiteCollectionRootAsSiteWhenNoObjectIsChosen()
        {
            var tenantGuid = Guid.NewGuid();
            var client = new Mock<IVoyagerServiceClient>();
            // IsConfigured is true so the client reads as usable. The activity call accepts any
            // arguments, so the object type actually sent is checked only by the Verify at the
            // end.
            client.SetupGet(c => c.IsConfigured).Returns(true);
            client.Setup(c => c.GetSharePointContentActivityReport(It.IsAny<DateTime>(), It.IsAny<DateTime>(), It.IsAny<string>(), It.IsAny<ObjectTypeEnum>(), It.IsAny<string>()))
                .ReturnsAsync(new VoyagerReport<IEnumerable<SharePointSiteContentActivity>> { Result = new SharePointSiteContentActivity[0] });
            var clientFactory = new Mock<IVoyagerServiceClientFactory>();
            // The factory answers only for the GUID the tenant mock returns for 7. A client is
            // therefore obtained only if the report resolves the tenant id through the repository.
            clientFactory.Setup(f => f.CreateClient(tenantGuid, It.IsAny<UserContext>(), It.IsAny<CancellationToken>())).Returns(client.Object);
            var tenants = new Mock<ITenantRepository>();
            tenants.Setup(t => t.GetTenantGuid(7)).ReturnsAsync(tenantGuid);
            var sites = new Mock<ISitesRepository>();
            // SharePointObjectID 40 on collection 4 is the root id that the object mocks below are
            // keyed on.
            sites.Setup(s => s.GetConnectedSiteCollectionByDbId(4, It.IsAny<CancellationToken>()))
                .ReturnsAsync(new SiteInfoLite { DatabaseId = 4, SharePointObjectID = 40, Guid = Guid.NewGuid() });
            var objects = new Mock<ISharePointObjectsRepository>();
            // SPObjectTypeID 1 marks this root object, the type the test expects to be sent as a
            // site.
            objects.Setup(o => o.GetSharePointObjectByIdAsync(new[] { 40 }, It.IsAny<CancellationToken>()))
                .ReturnsAsync(new List<SharePointObjectData> { new SharePointObjectData { Id = 40, SiteId = 4, SPGuid = Guid.NewGuid(), SPObjectTypeID = 1 } });
            // An empty mapped structure for object 40 under AllObjects gives the tree nothing to
            // show.
            objects.Setup(o => o.GetMappedStructureAsync(7, new List<int> { 40 }, ContentLevelDisplayEnum.AllObjects, It.IsAny<CancellationToken>()))
                .ReturnsAsync(new Dictionary<int, List<SharePointObjectNode>>());
            var filters = new Mock<IFilters>();
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.TenantsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>())).Returns(new FilterValue<int>(7));
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>())).Returns(new FilterValue<int>(4));
            // The objects filter holds no value, so no object is chosen and the report has to fall
            // back to the collection root.
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>())).Returns(new FilterValue<int>());
            var security = new Mock<IPointSecurityContext>();
            security.Setup(s => s.GetUser(7)).Returns(new UserDto { Id = 1, Name = "ana" });
            var report = new TreeSiteContentExtendedReport(clientFactory.Object, tenants.Object, AutoMapperConfig.ConfigureMapper(), objects.Object, sites.Object);

            await report.LoadReportData(filters.Object, security.Object, CancellationToken.None);

            // The site holds no structure here, so the tree loads empty rather than failing.
            Assert.Equal(ReportStateEnum.EmptyReport, report.ReportState);
            // Verify passes if at least one call sent ObjectTypeEnum.Site; the dates and strings
            // of that call are not checked.
            client.Verify(c => c.GetSharePointContentActivityReport(It.IsAny<DateTime>(), It.IsAny<DateTime>(), It.IsAny<string>(), ObjectTypeEnum.Site, It.IsAny<string>()));
        }
    }
}
