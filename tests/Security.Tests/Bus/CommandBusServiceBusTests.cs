/*
 * Checks CommandBusServiceBus delivery between buses that share a queue name, each bus built in
 * its own Unity container. RecordingHandler's static dictionary maps tenant id strings to
 * completion sources. expect registers a source before publishing, Handle completes it, and the
 * test awaits it against a timeout. The second test subscribes on a write-only queue and expects
 * no delivery, while the published message remains as one .msg file under TestQueues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MivaVex.Point.AzureServiceBus;
using MivaVex.Point.AzureServiceBus.Options;
using MivaVex.SecurityManager.Office365UsersWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Unity;
using Xunit;
using TaskMasterCommand = MivaVex.SecurityManager.TaskMaster.Bus.CollectOffice365UsersCommand;

namespace Security.Tests.Bus
{
    public class CommandBusServiceBusTests
    {
        /// <summary>
        /// Gives the bus only its queue list.
        /// </summary>
        private class Options : ICommandBusOptions
        {
            public List<QueueParameters> Queues { get; set; }
        }

        /// <summary>
        /// Stands where the users worker's handler would, recording what reaches it.
        /// </summary>
        private class RecordingHandler : ICommandBusHandler<CollectOffice365UsersCommand>
        {
            /// <summary>
            /// Subscribe takes the handler type, not an instance, so results reach the test through
            /// this static map.
            /// </summary>
            public static readonly Dictionary<string, TaskCompletionSource<CollectOffice365UsersCommand>> Received =
                new Dictionary<string, TaskCompletionSource<CollectOffice365UsersCommand>>();

            public Task Handle(CollectOffice365UsersCommand command)
            {
                // Locked because the handler can run on a bus thread while expect writes to the
                // map.
                lock (Received)
                {
                    // Throws KeyNotFoundException if expect was not called for this tenant;
                    // TrySetResult ignores a repeated delivery.
                    Received[command.TenantId.ToString()].TrySetResult(command);
                }
                return Task.CompletedTask;
            }

            public int GetMessagePriority() => 0;
        }

        private static ICommandBus createBus(params QueueParameters[] queues)
        {
            var container = new UnityContainer();
            // Passes a single null as the provider's constructor argument.
            container.RegisterSingleton<IAzureServiceBusProvider, DefaultAzureServiceBusProvider>(new Unity.Injection.InjectionConstructor(new object[] { null }));
            container.RegisterSingleton<IServiceBusSubscriptionManager, ServiceBusSubscriptionManager>();
            container.RegisterInstance<ICommandBusOptions>(new Options { Queues = new List<QueueParameters>(queues) });
            // Each createBus call builds its own container, so the subscribing and publishing
            // buses share no instances, only the queue name.
            container.RegisterSingleton<ICommandBus, CommandBusServiceBus>();
            return container.Resolve<ICommandBus>();
        }

        private static TaskCompletionSource<CollectOffice365UsersCommand> expect(int tenantId)
        {
            // Registered before publishing so a fast delivery still finds its entry.
            var received = new TaskCompletionSource<CollectOffice365UsersCommand>();
            lock (RecordingHandler.Received)
            {
                RecordingHandler.Received[tenantId.ToString()] = received;
            }
            return received;
        }

        [Fact]
        public async Task CommandPublishedByTheTaskMasterReachesTheWorkerHandlerSubscribedOnTheQueue()
        {
            // A fresh queue name per run keeps messages left by earlier runs out of the test.
            var queue = "users-" + Guid.NewGuid().ToString("N");
            // Given Utc kind so it can be compared with the received value after ToUniversalTime.
            var lastRefresh = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            var received = expect(7001);

            // The back end subscribes; the task master, another bus over the same folders, publishes.
            createBus(new QueueParameters { QueueName = queue, MaxConcurrentCalls = () => 1 })
                .Subscribe<CollectOffice365UsersCommand, RecordingHandler>(queue);
            await createBus(new QueueParameters { QueueName = queue, IsWriteOnly = true })
                .Publish(new TaskMasterCommand(7001, lastRefresh), queue, 9);

            // WhenAny returns whichever finishes first; the 20-second delay bounds the wait.
            var done = await Task.WhenAny(received.Task, Task.Delay(TimeSpan.FromSeconds(20)));

            Assert.Same(received.Task, done);
            Assert.Equal(7001, received.Task.Result.TenantId);
            // ToUniversalTime makes the check hold whatever Kind the received value carries, as
            // long as it is the same instant.
            Assert.Equal(lastRefresh, received.Task.Result.LastRefresh.Value.ToUniversalTime());
        }

        [Fact]
        public async Task SubscriptionOnAWriteOnlyQueueReceivesNothing()
        {
            var queue = "write-only-" + Guid.NewGuid().ToString("N");
            var received = expect(7002);
            // One bus both subscribes and publishes on a queue marked IsWriteOnly.
            var bus = createBus(new QueueParameters { QueueName = queue, MaxConcurrentCalls = () => 1, IsWriteOnly = true });

            bus.Subscribe<CollectOffice365UsersCommand, RecordingHandler>(queue);
            await bus.Publish(new TaskMasterCommand(7002, null), queue);

            // If the delay finishes first, nothing reached the handler within two seconds.
            var done = await Task.WhenAny(received.Task, Task.Delay(TimeSpan.FromSeconds(2)));

            Assert.NotSame(received.Task, done);
            // The published message still sits in the queue's folder as exactly one .msg file.
            Assert.Single(Directory.GetFiles(Path.GetFullPath(Path.Combine("TestQueues", queue)), "*.msg"));
        }
    }
}
