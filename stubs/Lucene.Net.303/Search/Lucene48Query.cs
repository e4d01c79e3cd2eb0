// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using L = Lucene48::Lucene.Net.Search;

namespace Lucene.Net.Search
{
    /// <summary>A parsed 4.8 query of a kind callers never take apart (phrase, wildcard, term range, ...).</summary>
    internal sealed class Lucene48Query : Query
    {
        private readonly L.Query _query;

        public Lucene48Query(L.Query query)
        {
            _query = query;
        }

        internal override L.Query CreateLucene48() => (L.Query)_query.Clone();
    }
}
