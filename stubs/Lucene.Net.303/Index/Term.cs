// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using L = Lucene48::Lucene.Net.Index;

namespace Lucene.Net.Index
{
    public sealed class Term
    {
        public Term(string fld, string txt)
        {
            Field = fld;
            Text = txt;
        }

        /// <summary>A term of the field with empty text, which sorts before all its other terms.</summary>
        public Term(string fld) : this(fld, "")
        {
        }

        public string Field { get; }

        public string Text { get; }

        internal L.Term ToLucene48() => new L.Term(Field, Text);

        public override string ToString() => Field + ":" + Text;
    }
}
