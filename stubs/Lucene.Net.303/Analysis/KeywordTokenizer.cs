// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System.IO;
using LC = Lucene48::Lucene.Net.Analysis.Core;

namespace Lucene.Net.Analysis
{
    /// <summary>Gives the whole input as one token.</summary>
    public class KeywordTokenizer : Tokenizer
    {
        public KeywordTokenizer(TextReader input) : base(new LC.KeywordTokenizer(input))
        {
        }
    }
}
