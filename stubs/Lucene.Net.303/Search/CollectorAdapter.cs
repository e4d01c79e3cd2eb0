// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using Lucene.Net.Index;
using L = Lucene48::Lucene.Net.Search;
using LI = Lucene48::Lucene.Net.Index;

namespace Lucene.Net.Search
{
    /// <summary>Lets a 4.8 search feed a 3.0.3 collector.</summary>
    internal sealed class CollectorAdapter : L.ICollector
    {
        private readonly Collector _collector;

        public CollectorAdapter(Collector collector)
        {
            _collector = collector;
        }

        public bool AcceptsDocsOutOfOrder => _collector.AcceptsDocsOutOfOrder;

        public void Collect(int doc) => _collector.Collect(doc);

        public void SetNextReader(LI.AtomicReaderContext context) =>
            _collector.SetNextReader(new IndexReader(context.AtomicReader), context.DocBase);

        public void SetScorer(L.Scorer scorer) => _collector.SetScorer(new Scorer());
    }
}
