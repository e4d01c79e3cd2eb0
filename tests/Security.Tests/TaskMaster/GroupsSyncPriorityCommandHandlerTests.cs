/*
 * Checks that handling a priority sync command for a group refreshes the group first and then, in
 * order, the command's site and its additional sites. One recording publisher fills both publisher
 * slots of the handler. Each request it receives becomes a string, so the test can compare the
 * whole sequence of calls with one equality check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster.Bus;
using MivaVex.SecurityManager.TaskMaster.Publishers;
using Xunit;

namespace Security.Tests.TaskMaster
{
    public class GroupsSyncPriorityCommandHandlerTests
    {
        /// <summary>
        /// Implements both publisher interfaces so a single instance, and a single request log,
        /// sees group and site requests in the order they were made.
        /// </summary>
        private class RecordingPublisher : ISecurityGroupsPublisher, ISiteCollectionPublisher
        {
            public readonly List<string> Requests = new List<string>();

            /// <summary>
            /// The scheduled path throws, so the test fails if the handler calls it instead of the
            /// priority path.
            /// </summary>
            public void ProcessAndPublishCommands(ICommandBus commandBus) => throw new NotSupportedException();

            /// <summary>
            /// The Guid overload marks group requests and the int overload marks site requests; a
            /// bool formats as "True", which is what the expected strings hold.
            /// </summary>
            public void RequestPriorityRefresh(ICommandBus commandBus, Guid groupId, bool isManualTriggered) => Requests.Add($"group {groupId} {isManualTriggered}");

            public void RequestPriorityRefresh(ICommandBus commandBus, int siteId, bool isManualTriggered) => Requests.Add($"site {siteId} {isManualTriggered}");
        }

        [Theory]
        [InlineData(5, new[] { 6, 7 }, new[] { "site 5 True", "site 6 True", "site 7 True" })]
        [InlineData(null, null, new string[0])]
        public async Task RefreshesTheGroupThenItsSiteAndTheAdditionalSites(int? siteId, int[] additionalSiteIds, string[] expectedSiteRequests)
        {
            var groupId = Guid.NewGuid();
            var publisher = new RecordingPublisher();
            var command = new GroupsSyncPriorityCommand(1, groupId, siteId, additionalSiteIds) { IsManualTriggered = true };

            await new GroupsSyncPriorityCommandHandler(null, publisher, publisher).Handle(command);

            // Assert.Equal on two lists compares them element by element, so the group request
            // must come first and the site requests must follow in their given order.
            var expected = new List<string> { $"group {groupId} True" };
            expected.AddRange(expectedSiteRequests);
            Assert.Equal(expected, publisher.Requests);
        }
    }
}
