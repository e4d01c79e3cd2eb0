// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using Lucene.Net.Index;
using L = Lucene48::Lucene.Net.Search;

namespace Lucene.Net.Search
{
    /// <summary>Matches the terms of a field that start with the prefix text.</summary>
    public class PrefixQuery : Query
    {
        public PrefixQuery(Term prefix)
        {
            Prefix = prefix;
        }

        public Term Prefix { get; }

        internal override L.Query CreateLucene48() => new L.PrefixQuery(Prefix.ToLucene48());
    }
}
