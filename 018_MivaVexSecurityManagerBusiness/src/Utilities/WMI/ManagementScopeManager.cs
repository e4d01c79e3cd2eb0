/*
 * Process-wide cache of WMI ManagementScope objects keyed by name, with every read and write taken
 * under one lock. Add keeps the first scope stored under a name. Remove ignores unknown names. Get
 * returns null on a miss so the caller knows to create and connect a new scope.
 */
using System.Collections.Generic;
using System.Management;

namespace MivaVex.SecurityManager.Business.Utilities.WMI
{
    internal class ManagementScopeManager
    {
        private static readonly Dictionary<string, ManagementScope> ManagementScopeCache = new Dictionary<string, ManagementScope>();
        private static readonly object ScopeDictionaryLock = new object();

        public static void Add(string name, ManagementScope scope)
        {
            lock (ScopeDictionaryLock)
            {
                // A second Add under an existing name is silently ignored, and the scope already
                // cached is kept.
                if (!ManagementScopeCache.ContainsKey(name))
                {
                    ManagementScopeCache.Add(name, scope);
                }
            }
        }

        public static void Remove(string name)
        {
            lock (ScopeDictionaryLock)
            {
                // Keys use the default case-sensitive string comparison, so names that differ only
                // in case are separate entries.
                ManagementScopeCache.Remove(name);
            }
        }

        public static ManagementScope Get(string name)
        {
            lock (ScopeDictionaryLock)
            {
                if (ManagementScopeCache.TryGetValue(name, out ManagementScope scope))
                {
                    return scope;
                }
                return null;
            }
        }
    }
}
