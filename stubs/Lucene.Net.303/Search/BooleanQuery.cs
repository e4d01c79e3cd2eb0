// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System.Collections.Generic;
using L = Lucene48::Lucene.Net.Search;

namespace Lucene.Net.Search
{
    /// <summary>Clauses that must, should or must not match.</summary>
    public class BooleanQuery : Query
    {
        private List<BooleanClause> _clauses = new List<BooleanClause>();

        public List<BooleanClause> Clauses => _clauses;

        public int MinimumNumberShouldMatch { get; set; }

        public void Add(Query query, Occur occur)
        {
            Add(new BooleanClause(query, occur));
        }

        public void Add(BooleanClause clause)
        {
            _clauses.Add(clause);
        }

        /// <summary>The copy gets its own clause list; the clauses themselves are shared, as in 3.0.3.</summary>
        public override object Clone()
        {
            var clone = (BooleanQuery)base.Clone();
            clone._clauses = new List<BooleanClause>(_clauses);
            return clone;
        }

        internal override L.Query CreateLucene48()
        {
            var query = new L.BooleanQuery { MinimumNumberShouldMatch = MinimumNumberShouldMatch };
            foreach (var clause in _clauses)
                query.Add(clause.Query.ToLucene48(), (L.Occur)clause.Occur);
            return query;
        }
    }
}
