// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using LS = Lucene48::Lucene.Net.Analysis.Standard;
using Lucene48::Lucene.Net.Util;
using Lucene.Net.Analysis;

namespace Lucene.Net.Analysis.Standard
{
    /// <summary>The grammar-based tokenizer, lowercased, English stop words removed (3.0 rules).</summary>
    public class StandardAnalyzer : Analyzer
    {
        public StandardAnalyzer(Lucene.Net.Util.Version matchVersion) : base(new LS.StandardAnalyzer(LuceneVersion.LUCENE_30))
        {
        }
    }
}
