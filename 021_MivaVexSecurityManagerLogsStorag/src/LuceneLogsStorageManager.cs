using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.LogsStorage.Base;
using MivaVex.SecurityManager.LogsStorage.Fields;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// One day-partitioned Lucene index at a location, shared by its writer and its searchers.
    /// </summary>
    public class LuceneLogsStorageManager : LogsStorageManagerBase
    {
        private readonly MultiIndex _index;
        private readonly LuceneIndexReader _reader;
        private readonly HashSet<string> _detailsParameters;

        /// <summary>
        /// detailsParameters are the placeholders of the audit details texts, loaded with the
        /// general field selectors. The searcher factory is the application's own way to these
        /// searchers; the manager makes them itself and does not call it.
        /// </summary>
        public LuceneLogsStorageManager(
            string indexLocation,
            HashSet<IIndexFieldDescriptor> indexFieldDescriptors,
            HashSet<string> detailsParameters,
            Func<IIndexSearcher> indexSearcherFactory,
            ILuceneLogsStorageSettingsProvider settingsProvider)
        {
            _index = new MultiIndex(indexLocation, null, indexFieldDescriptors, false, settingsProvider);
            _reader = new LuceneIndexReader(_index);
            _detailsParameters = detailsParameters;
        }

        public override IIndexSearcher GetIndexSearcherInstance(Func<string, object, object> valueMapper)
        {
            return new LuceneSearcher(_reader, _detailsParameters, valueMapper);
        }

        /// <summary>
        /// Commits and closes the partition writers and closes the readers.
        /// </summary>
        public override void ReleaseResources()
        {
            base.ReleaseResources();
            _index.Dispose();
        }

        protected override IIndexWriter CreateIndexWriter() => new LuceneIndexWriter(_index);
    }
}
