/*
 * Checks that a scheduled tick of the task master starts none of its publishers when no valid
 * licence is present. One counting instance implements all six publisher interfaces and fills each
 * of the six publisher slots. Its counter rises each time any publisher's scheduled processing
 * runs, so zero proves that none of them did.
 */
using System;
using System.Threading;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster;
using MivaVex.SecurityManager.TaskMaster.Publishers;
using Xunit;

namespace Security.Tests.TaskMaster
{
    public class TaskMasterPublisherTests
    {
        private class CountingPublisher : ISiteCollectionPublisher, ISecurityGroupsPublisher, IUsersRefreshPublisher, IAutodiscoverPublisher, IGlobalAdminsPublisher, IUnusedContentPublisher
        {
            public int Runs;

            /// <summary>
            /// Interlocked keeps the count exact even if the tick calls in from a thread other than
            /// the test's.
            /// </summary>
            public void ProcessAndPublishCommands(ICommandBus commandBus) => Interlocked.Increment(ref Runs);
            public void RequestPriorityRefresh(ICommandBus commandBus, int id, bool isManualTriggered) { }
            public void RequestPriorityRefresh(ICommandBus commandBus, Guid groupId, bool isManualTriggered) { }
        }

        [Fact]
        public void WithoutAValidLicenceATickRunsNoPublisher()
        {
            // No licence file is installed on this machine, so the licence check reports NotValid.
            var publisher = new CountingPublisher();
            var taskMaster = new TaskMasterPublisher(null, publisher, publisher, publisher, publisher, publisher, publisher);

            // The 2.5-second sleep gives the scheduled tick time to fire before the count is read.
            taskMaster.ScheduleNextRuntime(1);
            Thread.Sleep(2500);

            Assert.Equal(0, publisher.Runs);
        }
    }
}
