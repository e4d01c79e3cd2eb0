// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using LC = Lucene48::Lucene.Net.Analysis.Core;
using Lucene48::Lucene.Net.Util;

namespace Lucene.Net.Analysis
{
    public sealed class LowerCaseFilter : TokenFilter
    {
        public LowerCaseFilter(TokenStream input)
            : base(input, new LC.LowerCaseFilter(LuceneVersion.LUCENE_30, input.Inner))
        {
        }
    }
}
