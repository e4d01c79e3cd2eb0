/*
 * Maps full type names to the integration event types seen in this process; the concurrent
 * dictionary lets several threads add and read at once.
 */
using System;
using System.Collections.Concurrent;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Infrastructure.Shared.IntegrationEvents
{
    internal class IntegrationEventsTypeCache
    {
        private readonly ConcurrentDictionary<string, Type> _cache = new ConcurrentDictionary<string, Type>();

        public Type Get(string typeName)
        {
            // An unknown name yields null.
            _cache.TryGetValue(typeName, out var result);

            return result;
        }

        public void Add(IntegrationEvent integrationEvent)
        {
            // The first registration for a name wins, and repeat adds do nothing.
            _cache.GetOrAdd(integrationEvent.GetType().FullName, (x) => integrationEvent.GetType());
        }
    }
}
