// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System;
using L = Lucene48::Lucene.Net.Analysis;
using Lucene48::Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Analysis.Tokenattributes;

namespace Lucene.Net.Analysis
{
    /// <summary>
    /// A stream of tokens. Once IncrementToken has returned false the 4.8 stream is ended and
    /// closed, which 4.8 needs before the analyzer hands it out again.
    /// </summary>
    public class TokenStream
    {
        internal TokenStream(L.TokenStream inner)
        {
            Inner = inner;
        }

        internal L.TokenStream Inner { get; }

        /// <summary>The tokenizer at the start of the chain.</summary>
        internal virtual L.Tokenizer Source => (L.Tokenizer)Inner;

        public void Reset()
        {
            Inner.Reset();
        }

        public bool IncrementToken()
        {
            if (Inner.IncrementToken())
                return true;
            Inner.End();
            Inner.Dispose();
            return false;
        }

        public T GetAttribute<T>()
        {
            if (typeof(T) == typeof(ITermAttribute))
                return (T)(object)new TermAttribute(Inner.GetAttribute<ICharTermAttribute>());
            throw new NotSupportedException(typeof(T).Name);
        }
    }
}
