/*
 * Checks that the single-object active users report sends the activity client the GUID of the site
 * that owns object 9. That site is 5, although both sites 4 and 5 are selected and site 4 comes
 * first in the permitted list. The client mock records the site string it receives through a
 * Callback, and the test compares it with site 5's GUID after LoadReportData completes. Filters
 * here is a real Filters instance filled with AddFilterValue, including a custom analytics date
 * range. The principal lookups return empty results, so only the site choice affects the outcome.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Voyager;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class VoyagerSingleObjectActiveUsersTests
    {
        /// <summary>
        /// With several sites selected, the object's hits are asked for under the object's own
        /// site, not the first permitted one.
        /// </summary>
        [Fact]
        public async Task LoadReportData_QueriesTheObjectUnderItsOwnSite()
        {
            var objectSite = Guid.NewGuid();
            // Stays null unless the client's report call is made, so a report that never calls the
            // client also fails the final assertion.
            string sentSite = null;
            var client = new Mock<IVoyagerServiceClient>();
            // The Callback captures the third argument, the site string, on every call, before the
            // empty result is handed back.
            client.Setup(c => c.GetSingleObjectActiveUsersReport(It.IsAny<DateTime>(), It.IsAny<DateTime>(), It.IsAny<string>(), It.IsAny<string>()))
                .Callback<DateTime, DateTime, string, string>((_, __, site, ___) => sentSite = site)
                .ReturnsAsync(new VoyagerReport<IEnumerable<UserHitResults>> { Result = new UserHitResults[0] });
            var clientFactory = new Mock<IVoyagerServiceClientFactory>();
            // Any tenant GUID gets this client, so the tenant repository can be a bare Mock.Of.
            clientFactory.Setup(f => f.CreateClient(It.IsAny<Guid>(), It.IsAny<UserContext>(), It.IsAny<CancellationToken>())).Returns(client.Object);
            var sites = new Mock<ISitesRepository>();
            sites.Setup(s => s.GetAllSiteInfosAsync(7, It.IsAny<PointUserSitePermissions>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(new[] { new SiteInfo { DatabaseId = 4, Guid = Guid.NewGuid() }, new SiteInfo { DatabaseId = 5, Guid = objectSite } });
            var objects = new Mock<ISharePointObjectsRepository>();
            // ConnectedSiteID 5 ties object 9 to the second site, not the first.
            objects.Setup(o => o.GetSharePointObjectByIdAsync(9, It.IsAny<CancellationToken>())).ReturnsAsync(new SharePointObjectInfo { ID = 9, ConnectedSiteID = 5, SPGuid = Guid.NewGuid() });
            objects.Setup(o => o.GetUsersWithAccessToSharePointObject(7, It.IsAny<IEnumerable<int>>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(new Dictionary<int, List<string>> { [9] = new List<string>() });
            var principalService = new Mock<IPrincipalService>();
            principalService.Setup(p => p.GetPrincipalIdsForUsernames(7, It.IsAny<List<string>>())).ReturnsAsync(new Dictionary<string, int>());
            var principals = new Mock<IPrincipalRepository>();
            principals.Setup(p => p.GetAllUsersDetails(7, It.IsAny<IEnumerable<int>>(), It.IsAny<CancellationToken>(), It.IsAny<bool>(), It.IsAny<bool>()))
                .ReturnsAsync(new MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.UserInfo[0]);
            // Starts with no selections; the filter values the report reads are added directly
            // below.
            var filters = new Filters(null, null, new Dictionary<Guid, FilterSelection>(), null, CancellationToken.None);
            filters.AddFilterValue(BuiltinFilters.TenantsFilter, new FilterValue<int>(7));
            filters.AddFilterValue(BuiltinFilters.SiteCollectionsFilter, new FilterValue<int>(new[] { 4, 5 }));
            filters.AddFilterValue(BuiltinFilters.SharePointObjectsFilter, new FilterValue<int>(9));
            filters.AddFilterValue(BuiltinFilters.AnalyticsDateFilter, new FilterValue<DateFilterDTO>(new DateFilterDTO { From = new DateTime(2026, 1, 1), To = new DateTime(2026, 1, 31), SelectedDatePeriodEnum = DatePeriodEnum.Custom }));
            var security = new Mock<IPointSecurityContext>();
            security.Setup(s => s.GetSitePermissions(7)).Returns(new PointUserSitePermissions());
            security.Setup(s => s.GetUser(7)).Returns(new UserDto { Id = 1, Name = "ann" });
            var report = new VoyagerSingleObjectActiveUsers(clientFactory.Object, Mock.Of<ITenantRepository>(), principalService.Object, sites.Object, objects.Object, principals.Object);

            await report.LoadReportData(filters, security.Object, CancellationToken.None);

            // objectSite is compared in the GUID's default ToString form, which is the form the
            // sent string must take.
            Assert.Equal(objectSite.ToString(), sentSite);
        }
    }
}
