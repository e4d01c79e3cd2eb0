// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using L = Lucene48::Lucene.Net.Index;

namespace Lucene.Net.Index
{
    public abstract class MergePolicy
    {
        internal MergePolicy(L.MergePolicy inner)
        {
            Inner = inner;
        }

        internal L.MergePolicy Inner { get; }
    }
}
