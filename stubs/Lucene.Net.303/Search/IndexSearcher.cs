// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using L = Lucene48::Lucene.Net.Search;

namespace Lucene.Net.Search
{
    /// <summary>Searches one reader; disposing it leaves the reader open.</summary>
    public class IndexSearcher : IDisposable
    {
        private readonly L.IndexSearcher _inner;

        public IndexSearcher(IndexReader r)
        {
            _inner = new L.IndexSearcher(r.Inner);
        }

        public Weight CreateWeight(Query query)
        {
            return new Weight(query.ToLucene48());
        }

        public void Search(Weight weight, Filter filter, Collector results)
        {
            if (filter != null)
                throw new NotSupportedException("Filters are not supported by this stand-in.");
            _inner.Search(weight.Query, new CollectorAdapter(results));
        }

        /// <summary>The stored fields of a document; a null selector loads them all.</summary>
        public Document Doc(int n, FieldSelector fieldSelector)
        {
            if (fieldSelector == null)
                return Document.FromLucene48(_inner.Doc(n));
            var visitor = new FieldSelectorVisitor(fieldSelector);
            _inner.Doc(n, visitor);
            return Document.FromLucene48(visitor.Document);
        }

        public void Dispose()
        {
        }
    }
}
