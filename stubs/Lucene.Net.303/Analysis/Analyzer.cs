// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System.IO;
using L = Lucene48::Lucene.Net.Analysis;

namespace Lucene.Net.Analysis
{
    /// <summary>
    /// Builds token streams for fields. An analyzer of its own overrides TokenStream; 4.8 then runs
    /// that chain when it indexes or parses.
    /// </summary>
    public abstract class Analyzer
    {
        private L.Analyzer _lucene48;

        protected Analyzer()
        {
        }

        internal Analyzer(L.Analyzer lucene48)
        {
            _lucene48 = lucene48;
        }

        internal L.Analyzer Lucene48 => _lucene48 ??= L.Analyzer.NewAnonymous((fieldName, reader) =>
        {
            var stream = TokenStream(fieldName, reader);
            return new L.TokenStreamComponents(stream.Source, stream.Inner);
        });

        public virtual TokenStream TokenStream(string fieldName, TextReader reader)
        {
            return new TokenStream(Lucene48.GetTokenStream(fieldName, reader));
        }

        public virtual TokenStream ReusableTokenStream(string fieldName, TextReader reader)
        {
            return TokenStream(fieldName, reader);
        }
    }
}
