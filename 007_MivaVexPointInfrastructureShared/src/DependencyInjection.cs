/*
 * Extension methods that fill a Unity container with shared infrastructure: the database context
 * and unit of work, the MediatR mediator and its service factory, integration event mapping and
 * publishing, and the validation and integration-event pipeline behaviors. Other methods scan
 * assemblies by reflection, matching classes against open generic types, to register request
 * handlers, notification handlers, integration events and validators, and to subscribe integration
 * event handlers on the event bus. Types registered with HierarchicalLifetimeManager get one
 * instance per container, so each child container created per command gets its own context, unit
 * of work and mediator.
 */
using System;
using System.Linq;
using System.Reflection;
using FluentValidation;
using MediatR;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.Point.Infrastructure.Shared.IntegrationEvents;
using MivaVex.Point.Infrastructure.Shared.MediatR;
using MivaVex.Point.Infrastructure.Shared.Processing;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace MivaVex.Point.Infrastructure.Shared
{
    public static class DependencyInjection
    {
        public static IUnityContainer AddBasicInfrastructure(this IUnityContainer container)
        {
            container
                .addDatabaseSupport()
                .addMediaR()
                .addIntegrationEventSupport()
                .addProcessing();

            return container;
        }

        /// <summary>
        /// The identity generator cache is a single instance shared by every child container, while
        /// the context and unit of work registrations are per container.
        /// </summary>
        private static IUnityContainer addDatabaseSupport(this IUnityContainer container)
        {
            container.RegisterType<PointDbContext>(new HierarchicalLifetimeManager());
            container.RegisterType<MivaVex.Point.Domain.SeedWork.IUnitOfWork, UnitOfWork>(new HierarchicalLifetimeManager());
            container.RegisterType<UnitOfWork>(new HierarchicalLifetimeManager());
            container.RegisterSingleton<IEntityIdentityGeneratorCache, EntityIdentityGeneratorCache>();

            return container;
        }

        private static IUnityContainer addIntegrationEventSupport(this IUnityContainer container)
        {
            container.RegisterType<IIntegrationEventService, IntegrationEventService>();
            container.RegisterType<IIntegrationEventPublisher, IntegrationEventService>();

            // The mapper is built once, with a resolver that closes over this container rather
            // than over the child containers created later.
            container.RegisterInstance(
                new IntegrationEventMapper(createIntegrationEventInstanceResolver(container)));

            container.RegisterSingleton<IntegrationEventsTypeCache>();

            return container;
        }

        private static Func<Type, IDomainEvent, object> createIntegrationEventInstanceResolver(IUnityContainer container)
        {
            // Resolves the requested integration event type and passes the domain event as the
            // constructor argument whose type is that type's first generic argument. For
            // IntegrationEvent<OrderPlaced>, the OrderPlaced parameter receives the event. If
            // resolution throws, the exception is swallowed and null is returned.
            return (type, @event) =>
            {
                object resolvedEvent = null;

                try
                {
                    resolvedEvent = container.Resolve(
                                    type,
                                    null,
                                    new ParameterOverride(type.GetGenericArguments()[0], @event));
                }
                catch (Exception)
                {
                }

                return resolvedEvent;
            };
        }

        private static IUnityContainer addMediaR(this IUnityContainer container)
        {
            container.RegisterType<IMediator, Mediator>(new HierarchicalLifetimeManager());
            // MediatR obtains handlers and behaviors through this ServiceFactory delegate, which
            // resolves from the container passed to the factory.
            container.RegisterFactory<ServiceFactory>(
                c =>
                    {
                        var unityServiceFactory = new MediatRUnityServiceFactory(c);
                        var serviceFactory = (ServiceFactory)unityServiceFactory.Resolve;
                        return serviceFactory;
                    },
                new HierarchicalLifetimeManager());

            return container;
        }

        /// <summary>
        /// Each assembly's handlers and integration event types are registered first. Then all
        /// assemblies are scanned again to subscribe handlers on the bus. IEventBus must already be
        /// registered, because it is resolved there.
        /// </summary>
        public static IUnityContainer RegisterIntegrationEvents(this IUnityContainer container, params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                registerIntegrationEventHandlers(container, assembly);
                registerIntegrationEventsWitDomainEventsImplementations(container, assembly);
            }

            configureEventBusForIntegrationEvents(container, assemblies);

            return container;
        }

        private static void registerIntegrationEventsWitDomainEventsImplementations(IUnityContainer container, Assembly assembly)
        {
            Type genericIntegrationEvent = typeof(IntegrationEvent<>);

            // Only classes whose direct base is a closed IntegrationEvent<T> are picked. A class
            // deriving from IntegrationEvent<OrderPlaced> is registered under
            // IntegrationEvent<OrderPlaced>, so resolving that type yields the class.
            foreach (var type in assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == genericIntegrationEvent))
            {
                var baseType = type.BaseType;
                Type[] args = baseType.GetGenericArguments();
                var domainEvent = args[0];

                container.RegisterType(genericIntegrationEvent.MakeGenericType(domainEvent), type);
            }
        }

        private static void registerIntegrationEventHandlers(IUnityContainer container, Assembly assembly)
        {
            container.RegisterTypesImplementingType(assembly, typeof(IIntegrationEventHandler<>));
        }

        private static void configureEventBusForIntegrationEvents(IUnityContainer container, Assembly[] assemblies)
        {
            IEventBus eventBus = container.Resolve<IEventBus>();

            foreach (var integrationEventAssembly in assemblies)
            {
                var integrationEventHandlers =
                    integrationEventAssembly.GetTypes()
                        .Where(
                            t => t.GetInterfaces()
                                .Any(
                                    implementation =>
                                        isSubclassOfRawGeneric(typeof(IIntegrationEventHandler<>), implementation)));

                foreach (var integrationEventHandler in integrationEventHandlers)
                {
                    // The bus subscription key is the event type argument of the handler's closed
                    // IIntegrationEventHandler<> interface, paired with the handler class.
                    Type @interface = integrationEventHandler.GetInterfaces()
                        .FirstOrDefault(
                            x => x.IsGenericType &&
                                 x.GetGenericTypeDefinition() == typeof(IIntegrationEventHandler<>));

                    Type baseType = @interface.GetGenericArguments()[0];

                    eventBus.Subscribe(baseType, integrationEventHandler);
                }
            }
        }

        public static IUnityContainer RegisterMediatorHandlers(this IUnityContainer container, params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                // Request handlers are registered without a name, so a later handler for the same
                // interface replaces an earlier one. Notification handlers are named by the
                // class's full name, so several handlers for one notification are kept side by
                // side.
                container
                    .RegisterTypesImplementingType(assembly, typeof(IRequestHandler<,>))
                    .RegisterNamedTypesImplementingType(assembly, typeof(INotificationHandler<>));
            }

            return container;
        }

        public static IUnityContainer RegisterFluentValidators(this IUnityContainer container, params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                container.RegisterTypesImplementingType(assembly, typeof(IValidator<>));
            }

            return container;
        }

        private static IUnityContainer addProcessing(this IUnityContainer container)
        {
            container.RegisterType<IDomainEventsDispatcher, DomainEventsDispatcher>();

            // Both behaviors are open generics registered under distinct names, so neither
            // registration replaces the other.
            container.RegisterType(
                typeof(IPipelineBehavior<,>),
                typeof(CommandValidationBehavior<,>),
                "CommandValidationBehavior");

            container.RegisterType(
                typeof(IPipelineBehavior<,>),
                typeof(IntegrationEventBehavior<,>),
                "PublishIntegrationEventsBehavior");

            return container;
        }

        public static IUnityContainer RegisterTypesImplementingType(this IUnityContainer container, Assembly assembly, Type type)
        {
            // A class matches when it, one of its bases, or one of its interfaces has the given
            // open generic as its definition.
            foreach (var classType in assembly.GetTypes()
                .Where(t => isSubclassOfRawGeneric(type, t) ||
                            t.GetInterfaces().Any(implementation => isSubclassOfRawGeneric(type, implementation))))
            {
                // For an interface target, each interface the class implements is mapped to the
                // class, including ones unrelated to the target. For a class target, the open
                // generic itself is mapped.
                if (type.IsInterface)
                {
                    var interfaces = classType.GetInterfaces();

                    foreach (var @interface in interfaces)
                        container.RegisterType(@interface, classType);
                }
                else
                {
                    container.RegisterType(type, classType);
                }
            }

            return container;
        }

        public static IUnityContainer RegisterNamedTypesImplementingType(this IUnityContainer container, Assembly assembly, Type type)
        {
            foreach (var classType in assembly.GetTypes()
                .Where(t => t.GetInterfaces()
                    .Any(implementation => isSubclassOfRawGeneric(type, implementation))))
            {
                foreach (var @interface in classType.GetInterfaces())
                    container.RegisterType(@interface, classType, classType.FullName);
            }

            return container;
        }

        /// <summary>
        /// Walks toCheck's base type chain and compares each step with generic, using the generic
        /// type definition when the step is generic and the type itself otherwise. For an interface
        /// the walk stops after one step, since its BaseType is null. IValidator&lt;Order&gt;, for
        /// example, reduces to IValidator&lt;&gt; and matches.
        /// </summary>
        private static bool isSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType
                    ? toCheck.GetGenericTypeDefinition()
                    : toCheck;
                if (generic == cur)
                    return true;

                toCheck = toCheck.BaseType;
            }

            return false;
        }
    }
}
