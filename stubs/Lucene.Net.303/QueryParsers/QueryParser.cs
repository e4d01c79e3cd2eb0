// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using Lucene.Net.Analysis;
using Lucene.Net.Search;
using LQ = Lucene48::Lucene.Net.QueryParsers.Classic;
using LS = Lucene48::Lucene.Net.Search;
using Lucene48::Lucene.Net.Util;

namespace Lucene.Net.QueryParsers
{
    /// <summary>
    /// The classic query syntax. 4.8's parser does the parsing and calls back into the Get...Query
    /// methods here, so a parser that overrides them shapes the result as with 3.0.3.
    /// </summary>
    public class QueryParser
    {
        private readonly Lucene48Parser _parser;

        /// <summary>
        /// matchVersion is ignored in this stub, and the 4.8 parser underneath always runs with 3.0
        /// rules; Lucene.Net 3.0.3's QueryParser instead takes settings such as position increments
        /// from the version passed.
        /// </summary>
        public QueryParser(Lucene.Net.Util.Version matchVersion, string f, Analyzer a)
        {
            Analyzer = a;
            _parser = new Lucene48Parser(this, f, a);
        }

        public Analyzer Analyzer { get; }

        public Operator DefaultOperator
        {
            get => _parser.DefaultOperator == LQ.Operator.AND ? Operator.AND : Operator.OR;
            set => _parser.DefaultOperator = value == Operator.AND ? LQ.Operator.AND : LQ.Operator.OR;
        }

        public virtual Query Parse(string query)
        {
            return Query.FromLucene48(_parser.Parse(query));
        }

        protected virtual Query GetFieldQuery(string field, string queryText)
        {
            return Query.FromLucene48(_parser.BaseFieldQuery(field, queryText));
        }

        protected virtual Query GetFieldQuery(string field, string queryText, int slop)
        {
            return Query.FromLucene48(_parser.BaseFieldQuery(field, queryText, slop));
        }

        /// <summary>An open end comes as "*", as in 3.0.3.</summary>
        protected virtual Query GetRangeQuery(string field, string part1, string part2, bool inclusive)
        {
            return Query.FromLucene48(_parser.BaseRangeQuery(field, part1 == "*" ? null : part1, part2 == "*" ? null : part2, inclusive));
        }

        /// <summary>termStr comes without its trailing '*'.</summary>
        protected virtual Query GetPrefixQuery(string field, string termStr)
        {
            return Query.FromLucene48(_parser.BasePrefixQuery(field, termStr));
        }

        public enum Operator
        {
            OR,
            AND
        }

        private sealed class Lucene48Parser : LQ.QueryParser
        {
            private readonly QueryParser _outer;
            private bool _quoted;

            public Lucene48Parser(QueryParser outer, string f, Analyzer a)
                : base(LuceneVersion.LUCENE_30, f, a.Lucene48)
            {
                _outer = outer;
            }

            protected override LS.Query GetFieldQuery(string field, string queryText, bool quoted)
            {
                _quoted = quoted;
                return _outer.GetFieldQuery(field, queryText)?.ToLucene48();
            }

            protected override LS.Query GetFieldQuery(string field, string queryText, int slop)
            {
                return _outer.GetFieldQuery(field, queryText, slop)?.ToLucene48();
            }

            protected override LS.Query GetRangeQuery(string field, string part1, string part2, bool startInclusive, bool endInclusive)
            {
                return _outer.GetRangeQuery(field, part1 ?? "*", part2 ?? "*", startInclusive)?.ToLucene48();
            }

            protected override LS.Query GetPrefixQuery(string field, string termStr)
            {
                return _outer.GetPrefixQuery(field, termStr)?.ToLucene48();
            }

            public LS.Query BaseFieldQuery(string field, string queryText) => base.GetFieldQuery(field, queryText, _quoted);

            public LS.Query BaseFieldQuery(string field, string queryText, int slop) => base.GetFieldQuery(field, queryText, slop);

            public LS.Query BaseRangeQuery(string field, string part1, string part2, bool inclusive) =>
                base.GetRangeQuery(field, part1, part2, inclusive, inclusive);

            public LS.Query BasePrefixQuery(string field, string termStr) => base.GetPrefixQuery(field, termStr);
        }
    }
}
