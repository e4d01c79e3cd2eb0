// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
namespace Lucene.Net.Index
{
    /// <summary>A term enumeration positioned on one term; Term is null past the last term.</summary>
    public class TermEnum
    {
        internal TermEnum(Term term)
        {
            Term = term;
        }

        public Term Term { get; }
    }
}
