// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using Lucene48::Lucene.Net.Analysis.TokenAttributes;

namespace Lucene.Net.Analysis.Tokenattributes
{
    internal sealed class TermAttribute : ITermAttribute
    {
        private readonly ICharTermAttribute _charTerm;

        public TermAttribute(ICharTermAttribute charTerm)
        {
            _charTerm = charTerm;
        }

        public string Term => _charTerm.ToString();
    }
}
