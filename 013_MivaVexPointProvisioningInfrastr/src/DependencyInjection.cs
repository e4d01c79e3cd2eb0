/*
 * Registers the provisioning layer's types in a Unity container. AddProvisioning chains private
 * extension methods, and each one registers one group and returns the same container so the next
 * call can follow. The groups are the module singleton, repositories, services and clients,
 * mediator handlers and validators, integration event handlers, factories and read-side queries.
 * Apart from the module, every registration here uses RegisterType with no lifetime manager, so
 * Unity's default transient lifetime applies and each resolve builds a new instance. Handler and
 * validator registration is handed to shared helpers, which receive whole assemblies found through
 * a known type in each.
 */
namespace MivaVex.Point.Provisioning.Infrastructure
{
    using Unity;

    public static class DependencyInjection
    {
        /// <summary>
        /// Returns the container it was given, so the caller can chain further registrations after
        /// it.
        /// </summary>
        public static IUnityContainer AddProvisioning(this IUnityContainer container)
        {
            container
                .addModule()
                .addRepos()
                .addServices()
                .addDomainEventHandlers()
                .addIntegrationEventHandlers()
                .addFactories()
                .addQueries();
            return container;
        }

        private static IUnityContainer addRepos(this IUnityContainer container)
        {
            container.RegisterType<Domain.ResourceProvisionRequests.IResourceProvisionRequestRepository,
                ResourceProvisionRequests.ResourceProvisionRequestRepository>();
            container.RegisterType<Domain.ResourceTemplates.IResourceTemplateRepository,
                ResourceTemplates.ResourceTemplateRepository>();
            return container;
        }

        private static IUnityContainer addServices(this IUnityContainer container)
        {
            container.RegisterType<Domain.ResourceProvisionRequests.IResourceProvisionService,
                ResourceProvisionRequests.ResourceProvisionService>();

            container.RegisterType<Domain.ResourceProvisionRequests.IProvisionObjectFactory,
                ResourceProvisionRequests.ProvisionObjectFactory>();

            // The crawl and group clients are transient like the other types here, so each
            // consumer gets its own instance.
            container.RegisterType<Clients.ICrawlClient, Clients.CrawlClient>();

            container.RegisterType<Application.ResourceTemplate.IResourceTemplatePreparer,
                ResourceTemplates.ResourceTemplatePreparer>();

            container.RegisterType<Clients.IGroupClient, Clients.GroupClient>();
            return container;
        }

        private static IUnityContainer addFactories(this IUnityContainer container)
        {
            // The domain's concrete PropertyBagFactory is registered here, and
            // ResourceTemplateMapper receives it through its constructor.
            container.RegisterType<Domain.ResourceTemplates.TemplateProperties.IPropertyBagFactory,
                Domain.ResourceTemplates.TemplateProperties.PropertyBagFactory>();
            return container;
        }

        private static IUnityContainer addDomainEventHandlers(this IUnityContainer container)
        {
            // The handler type is used only to locate its assembly, and the helper is given that
            // whole assembly rather than this one handler.
            Point.Infrastructure.Shared.DependencyInjection.RegisterMediatorHandlers(container,
                typeof(Application.ResourceProvisionRequests.MarkAsApproved.ResourceProvisionApprovalCompletedHandler)
                    .Assembly);

            // The validators and the integration events below are both looked up in the assembly
            // that holds DeleteResourceTemplateCommandHandler.
            Point.Infrastructure.Shared.DependencyInjection.RegisterFluentValidators(container,
                typeof(Application.ResourceTemplate.DeleteResourceTemplate.DeleteResourceTemplateCommandHandler)
                    .Assembly);

            // RegisterIntegrationEvents is called again in addIntegrationEventHandlers, where it
            // receives two assemblies.
            Point.Infrastructure.Shared.DependencyInjection.RegisterIntegrationEvents(container,
                typeof(Application.ResourceTemplate.DeleteResourceTemplate.DeleteResourceTemplateCommandHandler)
                    .Assembly);
            return container;
        }

        private static IUnityContainer addIntegrationEventHandlers(this IUnityContainer container)
        {
            // Two assemblies are passed: the one holding the handler from this project's
            // ResourceProvisionRequests namespace, and the one holding the application-side
            // provisioning-start handler.
            Point.Infrastructure.Shared.DependencyInjection.RegisterIntegrationEvents(container,
                typeof(ResourceProvisionRequests.ApprovalRequestApproved.ApprovalRequestApprovedIntegrationEventHandler).Assembly,
                typeof(Application.ResourceProvisionRequests.ProvisionResource.Integration.ResourceProvisionStartingIntegrationEventHandler).Assembly);
            return container;
        }

        private static IUnityContainer addModule(this IUnityContainer container)
        {
            // One ProvisioningModule is shared by every resolve for the life of the container, and
            // it receives the container itself in its constructor.
            container.RegisterSingleton<Application.Configuration.IProvisioningModule, ProvisioningModule>();

            return container;
        }

        private static IUnityContainer addQueries(this IUnityContainer container)
        {
            container
                .RegisterType<Application.ResourceTemplate.IResourceTemplateQueries, ResourceTemplates.ResourceTemplateQueries>();
            container
                .RegisterType<Application.ResourceProvisionRequests.IResourceProvisioningRequestQueries, ResourceProvisionRequests.ResourceProvisioningRequestQueries>();
            return container;
        }
    }
}
