/*
 * Subscribe records each (event type, handler type) pair once, under a lock on the list. Publish
 * takes a snapshot of the matching pairs under that lock and works outside it. For each pair, in
 * turn, it resolves a handler instance, finds its Handle method by reflection and awaits it. A
 * handler's exception is rethrown as thrown, and the handlers after it do not run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Unity;

namespace MivaVex.Point.AzureServiceBus
{
    /// <summary>
    /// Events stay in this process: each published event goes, one after another, to a new
    /// instance (built by the Unity container) of every handler subscribed for its type or a type
    /// it derives from.
    /// </summary>
    public class InMemoryEventBus : IEventBus
    {
        private readonly IUnityContainer _container;
        private readonly List<KeyValuePair<Type, Type>> _subscriptions = new List<KeyValuePair<Type, Type>>();

        public InMemoryEventBus(IUnityContainer container)
        {
            _container = container;
        }

        public void Subscribe(Type eventType, Type handlerType)
        {
            lock (_subscriptions)
            {
                // A repeated pair is ignored, so a handler runs once per event however often it is
                // subscribed.
                if (!_subscriptions.Any(x => x.Key == eventType && x.Value == handlerType))
                {
                    _subscriptions.Add(new KeyValuePair<Type, Type>(eventType, handlerType));
                }
            }
        }

        public async Task Publish(ServiceBusEvent @event)
        {
            List<KeyValuePair<Type, Type>> subscriptions;
            lock (_subscriptions)
            {
                // IsInstanceOfType also matches base types: a pair keyed on ServiceBusEvent
                // matches every event. The list is copied, so Subscribe calls made during handling
                // do not touch this loop.
                subscriptions = _subscriptions.Where(x => x.Key.IsInstanceOfType(@event)).ToList();
            }

            foreach (var subscription in subscriptions)
            {
                var handler = _container.Resolve(subscription.Value);
                // Looks for a public Handle taking exactly the subscribed type, then for one on
                // the handler's interfaces. First throws InvalidOperationException when neither
                // has one.
                var handle = subscription.Value.GetMethod("Handle", new[] { subscription.Key })
                             ?? subscription.Value.GetInterfaces()
                                 .Select(x => x.GetMethod("Handle", new[] { subscription.Key }))
                                 .First(x => x != null);
                try
                {
                    // Each handler finishes before the next starts.
                    await ((Task)handle.Invoke(handler, new object[] { @event })).ConfigureAwait(false);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    // Reflection wraps the handler's exception in TargetInvocationException.
                    // Rethrowing the inner one keeps its type and stack trace for the caller.
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}
