/*
 * Pairs a sequence of fetched items with a sequence of stored entries and a deleted-entry count.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.AutoDiscoverWorker.Model
{
    public class DiscoveredObject<T1, T2>
    {
        public IEnumerable<T1> Fetched { get; set; }
        public IEnumerable<T2> ConnectedEntries { get; set; }
        public int DeletedEntriesCount { get; set; }
    }
}
