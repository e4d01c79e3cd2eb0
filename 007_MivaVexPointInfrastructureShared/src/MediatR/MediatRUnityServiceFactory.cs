/*
 * Resolves MediatR service requests from Unity and then wraps the handlers it returns. Requests
 * for IEnumerable<T> resolve all registrations of T, and other requests resolve a single
 * registration or null. Notification handlers for domain events get
 * DomainEventsDispatcherNotificationHandlerDecorator. Command handlers get a unit-of-work
 * decorator. Each decorator is itself resolved from the container, with the original handler
 * supplied through a ParameterOverride named "decorated", so the decorator constructors must use
 * that parameter name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Infrastructure.Shared.Processing;
using Unity;
using Unity.Resolution;

namespace MivaVex.Point.Infrastructure.Shared.MediatR
{
    internal class MediatRUnityServiceFactory
    {
        private readonly IUnityContainer _container;

        public MediatRUnityServiceFactory(IUnityContainer container)
        {
            _container = container;
        }

        public object Resolve(Type type)
        {
            // Checks both the requested type and its interfaces, so for
            // IEnumerable<INotificationHandler<X>> the element type INotificationHandler<X> is
            // found.
            var enumerableType = type.GetInterfaces().Concat(new[] { type }).FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));

            var handlerTypeToResolve = enumerableType != null ? enumerableType.GetGenericArguments()[0] : type;

            var resolved = enumerableType != null ? resolveForEnumerableType(enumerableType) : resolveForNonEnumerableType(type);

            //decorate
            if (handlerTypeToResolve.GetGenericTypeDefinition() == typeof(INotificationHandler<>))
                return decorateNotificationHandlers(handlerTypeToResolve, resolved);
            // Request handlers are checked after notification handlers; any other handler type is
            // returned undecorated.
            if (handlerTypeToResolve.GetGenericTypeDefinition() == typeof(IRequestHandler<,>))
                return decorateCommandHandlers(handlerTypeToResolve, resolved);
            
            return resolved;
        }

        private IEnumerable<object> resolveForEnumerableType(Type enumerableType)
        {
            // All registrations of the element type are resolved; the decorator below replaces
            // entries in place only when this result is an array.
            return _container.ResolveAll(enumerableType.GetGenericArguments()[0]);
        }

        /// <summary>
        /// An unregistered type yields null instead of throwing, and both decorate methods pass
        /// null straight back.
        /// </summary>
        private object resolveForNonEnumerableType(Type type) => _container.IsRegistered(type) ? _container.Resolve(type) : null;

        private object decorateNotificationHandlers(Type handlerTypeToResolve, object resolved)
        {
            if (resolved == null)
                return null;

            var notificationType = handlerTypeToResolve.GetGenericArguments()[0];

            // Notifications that do not implement IDomainEvent are returned untouched.
            if (notificationType.GetInterfaces().All(x => x != typeof(IDomainEvent)))
                return resolved;

            var genericDispatcherDecorator =
                typeof(DomainEventsDispatcherNotificationHandlerDecorator<>)
                    .MakeGenericType(notificationType);

            if (resolved is Array)
            {
                for (var i = 0; i < ((Array) resolved).Length; i++)
                {
                    var resolvedObject = ((Array) resolved).GetValue(i);

                    // Inside an array, only handlers implementing IDomainEventHandler<> are
                    // wrapped; others keep their slot unchanged.
                    if (resolvedObject.GetType().GetInterfaces().All(x => !x.IsGenericType || x.GetGenericTypeDefinition() != typeof(IDomainEventHandler<>)))
                            continue;

                    // The wrapped handler replaces the original in the same array, which is then
                    // returned as is.
                    var decorated = (_container.Resolve(genericDispatcherDecorator, new ParameterOverride("decorated", resolvedObject)));
                    ((Array) resolved).SetValue(decorated, i);
                }
            }
            else if (resolved.GetType().GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IDomainEventHandler<>)))
            {
                return _container.Resolve(genericDispatcherDecorator,
                    new ParameterOverride("decorated", resolved));
            }

            return resolved;
        }

        private object decorateCommandHandlers(Type handlerTypeToResolve, object resolved)
        {
            if (resolved == null)
                return null;

            var commandType = handlerTypeToResolve.GetGenericArguments()[0];

            // Only commands implementing ICommand or ICommand<> are decorated.
            if (commandType.GetInterfaces().All(x => x != typeof(ICommand) && (!x.IsGenericType || x.GetGenericTypeDefinition() != typeof(ICommand<>))))
                return resolved;

            // Handlers without a result get UnitOfWorkCommandHandlerDecorator closed over the
            // command type.
            if (resolved.GetType().GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(ICommandHandler<>)))
            {
                var unitOfWorkCommandHandlerDecorator =
                    typeof(UnitOfWorkCommandHandlerDecorator<>).MakeGenericType(commandType);

                return _container.Resolve(unitOfWorkCommandHandlerDecorator,
                    new ParameterOverride("decorated", resolved));
            }

            if (resolved.GetType().GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(ICommandHandler<,>)))
            {
                // The result type is the second generic argument of IRequestHandler<TCommand,
                // TResult>.
                var resultType = handlerTypeToResolve.GetGenericArguments()[1];

                var unitOfWorkCommandHandlerWithResultDecorator =
                    typeof(UnitOfWorkCommandHandlerWithResultDecorator<,>).MakeGenericType(commandType, resultType);

                return _container.Resolve(unitOfWorkCommandHandlerWithResultDecorator,
                    new ParameterOverride("decorated", resolved));
            }

            // Handlers implementing neither command-handler interface are returned undecorated.
            return resolved;
        }
    }
}
