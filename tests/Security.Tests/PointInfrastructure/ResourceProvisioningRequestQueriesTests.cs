/*
 * Runs ResourceProvisioningRequestQueries against NoServer and checks the SQL and parameter values
 * it sends rather than any data. The count query filters by tenant and adds type and state
 * conditions only when they are passed. The active-request check tests a fixed set of states.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests;
using MivaVex.SecurityManager.DataLayer;
using Xunit;

namespace Security.Tests.PointInfrastructure
{
    public class ResourceProvisioningRequestQueriesTests
    {
        [Fact]
        public async Task TheCountIsFilteredByTheTenantAndOnlyByTheTypeAndStateGiven()
        {
            SSMEntities.SetConnectionString("Data Source=127.0.0.1,1;Initial Catalog=SSM;Integrated Security=True");
            var queries = new ResourceProvisioningRequestQueries(null);
            var server = NoServer.Begin();

            // NoServer's default Answer of 4 is read back as the count.
            Assert.Equal(4, await queries.GetProvisioningRequestsCount(3));
            await queries.GetProvisioningRequestsCount(3, ResourceProvisionTypeEnum.MicrosoftTeam);
            await queries.GetProvisioningRequestsCount(3, state: ResourceProvisionStateEnum.Fail);

            // Tenant 3 is always the first parameter; a given type or state adds a second
            // parameter holding the enum value the test expects.
            Assert.Equal(new[] { new object[] { 3 }, new object[] { 3, 0 }, new object[] { 3, 6 } }, server.Queries.Select(x => x.Values));
            // Only the text after the last WHERE is searched, so the column appearing elsewhere in
            // the statement does not count.
            Assert.DoesNotContain("[ResourceProvisionType]", server.Queries[0].Sql.Split(new[] { "WHERE" }, StringSplitOptions.None).Last());
            Assert.Contains("[ResourceProvisionType] =", server.Queries[1].Sql);
            Assert.Contains("[State] =", server.Queries[2].Sql);
        }

        [Fact]
        public async Task ATemplateHasActiveRequestsWhileOneIsNotYetFinished()
        {
            SSMEntities.SetConnectionString("Data Source=127.0.0.1,1;Initial Catalog=SSM;Integrated Security=True");
            var server = NoServer.Begin();
            // A bool answer, so the one-row reader yields true for the existence check.
            server.Answer = true;

            Assert.True(await new ResourceProvisioningRequestQueries(null).HasActiveProvisioningRequests(5));

            // New, awaiting approval, approved and provisioning.
            Assert.Contains("[State] IN (0, 1, 2, 4)", server.Queries.Single().Sql);
            Assert.Equal(new object[] { 5 }, server.Queries.Single().Values);
        }
    }
}
