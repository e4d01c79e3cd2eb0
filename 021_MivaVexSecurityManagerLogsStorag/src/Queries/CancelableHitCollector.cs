using System;
using Lucene.Net.Search;
using Lucene.Net.Index;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    /// <summary>
    /// Wraps another Collector to allow searches to be canceled before all documents are collected.
    /// Mainly used for stopping search for log events, when they took too much of the resources.
    /// </summary>
    internal class CancelableHitCollector : Collector
    {
        /// <summary>
        /// The cancel flag is only checked when a document is collected. A query that matches
        /// nothing finishes without ever noticing a cancellation.
        /// </summary>
        private readonly Collector _collector;
        /// <summary>
        /// Set from another thread and read without a memory barrier, so a search may collect a few
        /// more documents before it stops.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// Create new <see cref="CancelableHitCollector"/> wrapping another
        /// <see cref="Collector"/>.  The wrapped Collector can be a
        /// TopDocsCollector, any other lucene Collector,
        /// or a custom collector sending documents downstream.
        /// </summary>
        public CancelableHitCollector(Collector collector)
        {
            _collector = collector;
        }

        public override bool AcceptsDocsOutOfOrder
        {
            get { return _collector.AcceptsDocsOutOfOrder; }
        }

        /// <summary> Causes the cancel flag to be set to true.</summary>
        public void Cancel()
        {
            _cancel = true;
        }

        public override void Collect(int doc)
        {
            if (_cancel)
            {
                // Throwing is the only way to break out of IndexSearcher.Search early. Callers
                // must catch OperationCanceledException, and whatever the wrapped collector had
                // gathered by then is left partial.
                throw new OperationCanceledException();
            }
            _collector.Collect(doc);
        }

        // The following methods are exposed directly
        public override void SetNextReader(IndexReader reader, int base_Renamed)
        {
            _collector.SetNextReader(reader, base_Renamed);
        }

        public override void SetScorer(Scorer scorer)
        {
            _collector.SetScorer(scorer);
        }
    }
}
