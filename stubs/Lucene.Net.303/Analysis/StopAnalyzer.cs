// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using LC = Lucene48::Lucene.Net.Analysis.Core;
using Lucene48::Lucene.Net.Util;

namespace Lucene.Net.Analysis
{
    /// <summary>Letters only, lowercased, English stop words removed.</summary>
    public sealed class StopAnalyzer : Analyzer
    {
        public StopAnalyzer(Lucene.Net.Util.Version matchVersion) : base(new LC.StopAnalyzer(LuceneVersion.LUCENE_30))
        {
        }
    }
}
