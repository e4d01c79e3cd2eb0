// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using L = Lucene48::Lucene.Net.Analysis;

namespace Lucene.Net.Analysis
{
    /// <summary>A token stream that reads its text from a reader.</summary>
    public abstract class Tokenizer : TokenStream
    {
        internal Tokenizer(L.Tokenizer inner) : base(inner)
        {
        }
    }
}
