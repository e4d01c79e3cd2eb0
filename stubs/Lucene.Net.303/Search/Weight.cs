// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using L = Lucene48::Lucene.Net.Search;

namespace Lucene.Net.Search
{
    /// <summary>A query made ready for one searcher.</summary>
    public sealed class Weight
    {
        internal Weight(L.Query query)
        {
            Query = query;
        }

        internal L.Query Query { get; }
    }
}
