// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System;
using L = Lucene48::Lucene.Net.Index;
using LA = Lucene48::Lucene.Net.Analysis.Miscellaneous;
using LS = Lucene48::Lucene.Net.Store;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Store;

namespace Lucene.Net.Index
{
    /// <summary>
    /// Adds documents to an index, creating it when the directory holds none. As in 3.0.3 the
    /// merge policy is LogByteSizeMergePolicy and the scheduler ConcurrentMergeScheduler.
    /// </summary>
    public class IndexWriter : IDisposable
    {
        private readonly L.IndexWriter _inner;
        private readonly LogByteSizeMergePolicy _mergePolicy;

        public IndexWriter(Directory d, Analyzer a, MaxFieldLength mfl)
        {
            var analyzer = a.Lucene48;
            if (mfl.Limit != int.MaxValue)
                analyzer = new LA.LimitTokenCountAnalyzer(analyzer, mfl.Limit);
            var mergePolicy = new L.LogByteSizeMergePolicy();
            var scheduler = new L.ConcurrentMergeScheduler();
            var config = new L.IndexWriterConfig(Lucene48::Lucene.Net.Util.LuceneVersion.LUCENE_48, analyzer)
            {
                OpenMode = L.OpenMode.CREATE_OR_APPEND,
                MergePolicy = mergePolicy,
                MergeScheduler = scheduler
            };
            try
            {
                _inner = new L.IndexWriter(d.Inner, config);
            }
            catch (LS.LockObtainFailedException ex)
            {
                throw new LockObtainFailedException(ex.Message, ex);
            }
            _mergePolicy = new LogByteSizeMergePolicy(mergePolicy);
            MergeScheduler = new ConcurrentMergeScheduler(scheduler);
        }

        public MergePolicy MergePolicy => _mergePolicy;

        public MergeScheduler MergeScheduler { get; }

        public int MergeFactor
        {
            get => _mergePolicy.MergeFactor;
            set => _mergePolicy.MergeFactor = value;
        }

        public void SetRAMBufferSizeMB(double mb)
        {
            _inner.Config.RAMBufferSizeMB = mb;
        }

        public void SetMaxBufferedDocs(int maxBufferedDocs)
        {
            _inner.Config.MaxBufferedDocs = maxBufferedDocs;
        }

        public void AddDocument(Document doc)
        {
            _inner.AddDocument(doc.ToLucene48());
        }

        public void Commit()
        {
            _inner.Commit();
        }

        /// <summary>Drops the changes since the last commit and closes the writer.</summary>
        public void Rollback()
        {
            _inner.Rollback();
        }

        /// <summary>A near-real-time reader that also sees the documents not yet committed.</summary>
        public IndexReader GetReader()
        {
            return new IndexReader(L.DirectoryReader.Open(_inner, true));
        }

        /// <summary>Commits and closes.</summary>
        public void Dispose()
        {
            _inner.Dispose();
        }

        /// <summary>How many terms of each field are indexed; UNLIMITED keeps them all.</summary>
        public sealed class MaxFieldLength
        {
            public static readonly MaxFieldLength UNLIMITED = new MaxFieldLength(int.MaxValue);

            public MaxFieldLength(int limit)
            {
                Limit = limit;
            }

            internal int Limit { get; }
        }
    }
}
