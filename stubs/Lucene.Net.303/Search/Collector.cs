// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
using Lucene.Net.Index;

namespace Lucene.Net.Search
{
    /// <summary>
    /// Receives the matching documents of a search, segment by segment: SetNextReader gives the
    /// segment and the base to add to its document numbers.
    /// </summary>
    public abstract class Collector
    {
        public abstract void SetScorer(Scorer scorer);

        public abstract void Collect(int doc);

        public abstract void SetNextReader(IndexReader reader, int docBase);

        public abstract bool AcceptsDocsOutOfOrder { get; }
    }
}
