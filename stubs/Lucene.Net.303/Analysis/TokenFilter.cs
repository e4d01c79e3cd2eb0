// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using L = Lucene48::Lucene.Net.Analysis;

namespace Lucene.Net.Analysis
{
    /// <summary>A token stream that changes the tokens of another.</summary>
    public abstract class TokenFilter : TokenStream
    {
        private readonly TokenStream _input;

        internal TokenFilter(TokenStream input, L.TokenStream inner) : base(inner)
        {
            _input = input;
        }

        internal override L.Tokenizer Source => _input.Source;
    }
}
