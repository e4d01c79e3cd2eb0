/*
 * Tests ApprovalPolicyQueries and ApprovalRequestQueries on PointDbContext through NoServer, which
 * records each query's SQL and parameter values. With Answer set to null, the queries get no rows
 * back.
 */
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Approvals.Infrastructure.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Infrastructure.Application.ApprovalRequests;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.SecurityManager.DataLayer;
using Security.Tests.PointInfrastructure;
using Xunit;

namespace Security.Tests.DataLayer
{
    // The Point queries follow the entities' navigations; their SQL is built and sent without a server.
    public class NavigationQueriesTests
    {
        public NavigationQueriesTests()
        {
            // Sets the static connection string that the contexts below are created with.
            SSMEntities.SetConnectionString("Data Source=127.0.0.1,1;Initial Catalog=SSM;Integrated Security=True");
        }

        [Fact]
        public void ThePolicyListCountsItsActiveRequestsAndStagesInSql()
        {
            var server = NoServer.Begin();
            server.Answer = null;

            // With no rows the policy list for 7 is empty, yet its single query must still name
            // the requests and stage definitions tables.
            Assert.Empty(new ApprovalPolicyQueries(new PointDbContext()).GetAll(7, false));

            var sql = server.Queries.Single().Sql;
            Assert.Contains("[dbo].[ApprovalRequests]", sql);
            Assert.Contains("[dbo].[ApprovalStageDefinitions]", sql);
            // Only 7 travels as a parameter; false does not appear among the values.
            Assert.Equal(new object[] { 7 }, server.Queries.Single().Values);
        }

        [Fact]
        public async Task ARequestNeitherMadeNorAnsweredByTheUserIsMissing()
        {
            var server = NoServer.Begin();
            server.Answer = null;

            // With no row for request 12 and user 5, GetDetails throws ResourceMissingException
            // instead of returning null.
            await Assert.ThrowsAsync<ResourceMissingException>(() => new ApprovalRequestQueries(new PointDbContext()).GetDetails(12, 5));

            // Include("ApprovalRequestResponses.Principal") joins each response's approver.
            var sql = server.Queries.Single().Sql;
            Assert.Contains("[dbo].[ApprovalRequestResponses]", sql);
            Assert.Contains("[dbo].[Principals]", sql);
            // The user id 5 is sent twice, once for each way the user may be tied to the request,
            // followed by the request id 12.
            Assert.Equal(new object[] { 5, 5, 12 }, server.Queries.Single().Values);
        }
    }
}
