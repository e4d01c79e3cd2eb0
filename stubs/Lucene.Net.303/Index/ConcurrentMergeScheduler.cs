// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System;
using L = Lucene48::Lucene.Net.Index;

namespace Lucene.Net.Index
{
    /// <summary>Runs merges on background threads, at most MaxThreadCount at a time.</summary>
    public class ConcurrentMergeScheduler : MergeScheduler
    {
        private readonly L.ConcurrentMergeScheduler _inner;

        internal ConcurrentMergeScheduler(L.ConcurrentMergeScheduler inner)
        {
            _inner = inner;
        }

        public int MaxThreadCount
        {
            get => _inner.MaxThreadCount;
            // 4.8 wants at least as many pending merges as threads.
            set => _inner.SetMaxMergesAndThreads(Math.Max(_inner.MaxMergeCount, value), value);
        }
    }
}
