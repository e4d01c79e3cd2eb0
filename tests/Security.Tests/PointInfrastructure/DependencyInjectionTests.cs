/*
 * Fills a Unity container with the four Point module registrations, on top of null factories for
 * services from outside Point and a bus that only records subscriptions, then checks the wiring.
 * The tests resolve each request handler found in the assemblies of three marker types and look
 * for integration event subscriptions. They also send a command through a module so its validation
 * rejects it, and run a query whose SQL NoServer captures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Approvals.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Infrastructure;
using MivaVex.Point.Infrastructure.Shared;
using MivaVex.Point.Notifications.Core.Notification.Commands.DispatchPendingNotifications;
using MivaVex.Point.Notifications.Infrastructure;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceRequestsCount;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.ProvisionResource.Integration;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.DeleteResourceTemplate;
using MivaVex.Point.Provisioning.Infrastructure;
using MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests.ApprovalRequestApproved;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using Unity;
using Xunit;

namespace Security.Tests.PointInfrastructure
{
    public class DependencyInjectionTests
    {
        private class RecordingEventBus : IEventBus
        {
            /// <summary>
            /// Each Subscribe call appends its pair, so a handler subscribed twice appears twice;
            /// Publish does nothing.
            /// </summary>
            public readonly List<(Type Event, Type Handler)> Subscriptions = new List<(Type, Type)>();
            public Task Publish(ServiceBusEvent @event) => Task.CompletedTask;
            public void Subscribe(Type eventType, Type handlerType) => Subscriptions.Add((eventType, handlerType));
        }

        // The container as the web application's composition root fills it for Point. The services
        // from outside Point that it registers as well are not called while resolving: empty here.
        private static IUnityContainer fill(RecordingEventBus bus)
        {
            // Set before any context is created; the query test keeps its connection from reaching
            // a server by starting NoServer first.
            SSMEntities.SetConnectionString("Data Source=127.0.0.1,1;Initial Catalog=SSM;Integrated Security=True");
            var container = new UnityContainer();
            // Each factory returns null, so constructors asking for these services receive null
            // instead of failing to resolve.
            foreach (var outside in new[] { typeof(IPrincipalRepository), typeof(ITenantRepository), typeof(IPointRolesService),
                         typeof(IHttpClientFactory), typeof(IGraphServiceClientFactory),
                         typeof(ICrawlProvisioningResourceCacheRepository), typeof(IPolicyEnforcementRepository) })
                container.RegisterFactory(outside, c => null);
            // An instance registration, so subscriptions made while the modules register below
            // land in the same bus the test inspects.
            container.RegisterInstance<IEventBus>(bus);

            container.AddBasicInfrastructure();
            container.AddProvisioning();
            container.AddApprovals();
            container.AddNotifications();
            return container;
        }

        [Theory]
        [InlineData(typeof(PublishApprovalPolicyCommand))]
        [InlineData(typeof(DispatchPendingNotificationsCommand))]
        [InlineData(typeof(DeleteResourceTemplateCommand))]
        public void EveryCommandAndQueryHandlerOfTheApplicationResolves(Type applicationType)
        {
            // Pairs each concrete, non-generic class in the marker's assembly with every closed
            // IRequestHandler<,> interface it implements; a class that handles two requests gives
            // two pairs.
            var handlers = applicationType.Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                .SelectMany(t => t.GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRequestHandler<,>))
                    .Select(i => (Handler: t, Interface: i)))
                .ToList();
            Assert.NotEmpty(handlers);

            using (var container = fill(new RecordingEventBus()))
            using (var scope = container.CreateChildContainer())
            {
                // Assert.IsType demands exactly the handler class, so a decorator or another class
                // registered for the interface fails; each resolution goes through a child
                // container.
                foreach (var (handler, @interface) in handlers)
                    Assert.IsType(handler, scope.Resolve(@interface));
            }
        }

        [Fact]
        public void IntegrationEventHandlersAreSubscribedToTheEventBus()
        {
            var bus = new RecordingEventBus();
            using (fill(bus))
            {
                // The approved event must be subscribed to exactly this handler; for the
                // provisioning-starting handler, any subscribed event type passes.
                Assert.Contains((typeof(ApprovalRequestApprovedIntegrationEvent), typeof(ApprovalRequestApprovedIntegrationEventHandler)), bus.Subscriptions);
                Assert.Contains(bus.Subscriptions, s => s.Handler == typeof(ResourceProvisionStartingIntegrationEventHandler));
            }
        }

        [Fact]
        public async Task AModuleSendsACommandThroughTheValidationOfItsPipeline()
        {
            using (var container = fill(new RecordingEventBus()))
            {
                var module = container.Resolve<IApprovalsModule>();
                // Built with empty strings and no stages; the module is expected to pass it
                // through validation, which throws InvalidCommandException.
                var nameless = new PublishApprovalPolicyCommand(1, null, "", "", new List<ApprovalStageDefinitionDto>(), new string[0]);

                await Assert.ThrowsAsync<InvalidCommandException>(() => module.ExecuteCommand(nameless));
            }
        }

        [Fact]
        public async Task AQuerySentThroughItsModuleRunsTheRealQueries()
        {
            // Begun before the container is filled, so this flow's connection and reader are
            // captured; the default Answer of 4 is what the count returns.
            var server = NoServer.Begin();
            using (var container = fill(new RecordingEventBus()))
            {
                var count = await container.Resolve<IProvisioningModule>().ExecuteQuery(new GetResourceRequestsCountQuery(3));

                Assert.Equal(4, count);
                // Exactly one command must be sent, and it must target the provisioning requests
                // table.
                Assert.Contains("[dbo].[ProvisioningRequests]", server.Queries.Single().Sql);
            }
        }
    }
}
