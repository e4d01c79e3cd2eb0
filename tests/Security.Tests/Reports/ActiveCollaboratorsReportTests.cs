/*
 * Checks the active call collaborators report end to end over mocks. Tenant id 3 from the tenant
 * filter resolves to a tenant GUID, and that GUID selects the analytics client. The client's pair
 * statistics are captured along with the parameters sent to it. The expected result is one tree
 * row per returned user, with that user's call partners as children. The multiplexing service is
 * the real one; every other dependency is a Moq mock or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Voyager;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using MivaVex.SecurityManager.Base.Enums;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class ActiveCollaboratorsReportTests
    {
        /// <summary>
        /// Builds a principal whose DisplayName is the upper-cased name, so the asserted Name "ANA"
        /// shows that the row takes the display name; each call gets a fresh Guid.
        /// </summary>
        private static UserInfo user(int id, string name, string department) =>
            new UserInfo { PrincipalID = id, Name = name, DisplayName = name.ToUpperInvariant(), Department = department, Id = Guid.NewGuid() };

        [Fact]
        public async Task CallCollaboratorsAreTheUsersWhoSharedACallWithTheirColleaguesAsChildren()
        {
            var tenantGuid = Guid.NewGuid();
            var client = new Mock<IVoyagerServiceClient>();
            client.SetupGet(c => c.IsConfigured).Returns(true);
            // Filled by the callback when the report calls the client; if the client is never
            // reached it stays null and the first assertion fails with a NullReferenceException.
            UserCollaborationReportParams sent = null;
            client.Setup(c => c.GetUserCollaborationOverviewReport(It.IsAny<UserCollaborationReportParams>()))
                .Callback<UserCollaborationReportParams>(p => sent = p)
                .ReturnsAsync(new VoyagerReport<IEnumerable<UserCollaborationStats>>
                {
                    Result = new[]
                    {
                        new UserCollaborationStats { FirstUsername = "ana", SecondUsername = "ben", TotalCallsParticipatedIn = 2, TotalMessagesExchanged = 9 },
                        new UserCollaborationStats { FirstUsername = "ana", SecondUsername = "cid", TotalCallsParticipatedIn = 1 },
                        // Chat only: no call, so it does not count here.
                        new UserCollaborationStats { FirstUsername = "ben", SecondUsername = "cid", TotalMessagesExchanged = 4 },
                        // Outside the visible users: dropped.
                        new UserCollaborationStats { FirstUsername = "ana", SecondUsername = "zed", TotalCallsParticipatedIn = 5 }
                    }
                });
            var clientFactory = new Mock<IVoyagerServiceClientFactory>();
            // Matches only the GUID returned for tenant 3 below, so a client exists only once the
            // tenant has been resolved; any other call on this loose mock returns null.
            clientFactory.Setup(f => f.CreateClient(tenantGuid, It.IsAny<UserContext>(), It.IsAny<CancellationToken>())).Returns(client.Object);
            var tenants = new Mock<ITenantRepository>();
            tenants.Setup(t => t.GetTenantGuid(3)).ReturnsAsync(tenantGuid);
            var principals = new Mock<IPrincipalRepository>();
            // Users from every department come back although the department filter is Sales, and
            // ben (Legal) and cid (no department) still get rows. The department choice shows up
            // in the parameters sent to the client, not as a filter on these rows.
            principals.Setup(p => p.GetAllUsersDetails(3, It.IsAny<PointUserSubordinates>(), It.IsAny<CancellationToken>(), true))
                .ReturnsAsync(new[] { user(1, "ana", "Sales"), user(2, "ben", "Legal"), user(3, "cid", null) });
            var security = new Mock<IPointSecurityContext>();
            security.Setup(s => s.GetUser(3)).Returns(new UserDto { Id = 1, Name = "ana" });
            security.Setup(s => s.GetSubordinates(3)).Returns(new PointUserSubordinates());
            var filters = new Mock<IFilters>();
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.TenantsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>())).Returns(new FilterValue<int>(3));
            filters.Setup(f => f.GetFilterValue<DateFilterDTO>(BuiltinFilters.AnalyticsDateFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>()))
                .Returns(new FilterValue<DateFilterDTO>(new DateFilterDTO { From = new DateTime(2026, 1, 1), To = new DateTime(2026, 1, 31), SelectedDatePeriodEnum = DatePeriodEnum.Custom }));
            filters.Setup(f => f.GetFilterValue<string>(BuiltinFilters.AnalyticsDepartmentFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>()))
                .Returns(new FilterValue<string>("Sales"));

            var report = new ActiveCallCollaboratorsReport(clientFactory.Object, new VoyagerReportMultiplexingService(), tenants.Object, principals.Object, null);
            await report.LoadReportData(filters.Object, security.Object, CancellationToken.None);

            Assert.Equal(new[] { "Sales" }, sent.Departments);
            Assert.Equal(new DateTime(2026, 1, 31), sent.EndDate);
            var rows = ((IEnumerable<ActiveCollaboratorTreeViewModel>)report.GetGeneratedReportData()).ToList();
            Assert.Equal(new[] { "ana", "ben", "cid" }, rows.Select(r => r.Username));
            var ana = rows[0];
            // Calls 3 is ana's two calls with ben plus one with cid. The five calls with zed are
            // left out because zed is not among the returned users. ChatMessages stays null even
            // though ana and ben exchanged 9 messages.
            Assert.Equal(("ANA", "Sales", 1, 3, (int?)null), (ana.Name, ana.Department, ana.DatabaseId, ana.Calls, ana.ChatMessages));
            Assert.Equal(new[] { ("ben", (int?)2), ("cid", (int?)1) }, ana.Children.Cast<ActiveCollaboratorTreeViewModel>().Select(c => (c.Username, c.Calls)));
            // ben's single child is ana, from their shared pair. The ben and cid pair has messages
            // but no calls, so it adds no child to either of them.
            Assert.Equal(1, rows[1].Children.Count);
        }
    }
}
