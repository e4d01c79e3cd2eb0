/*
 * Extends the Lucene query parser so that fields registered as numeric or date-time are searched
 * as long numeric ranges instead of text, and so that negations still match. Parse lets the base
 * parser build the tree, which calls back into the overridden field, range and prefix hooks for
 * each term. A top-level BooleanQuery is then rebuilt recursively by TransformBooleanQuery. Fields
 * must be registered through AddNumericField and AddDateTimeField before Parse, since the hooks
 * consult those sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Tokenattributes;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Lucene.Net.Util;
using System.IO;
using System.Globalization;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    public class ExtendedQueryParser : QueryParser
    {
        /// <summary>
        /// Date-time range bounds must match this layout exactly, read with the invariant culture;
        /// other text makes ParseExact throw.
        /// </summary>
        public const string LuceneDateTimeFormatString = "yyyyMMddHHmmss";
        /// <summary>
        /// Names here are matched with the default case-sensitive comparer and parsed as long in
        /// both single terms and ranges.
        /// </summary>
        private readonly HashSet<string> numericFields = new HashSet<string>();
        /// <summary>
        /// Names here are treated as dates only in range queries; a single term on such a field
        /// goes to the base text handling.
        /// </summary>
        private readonly HashSet<string> dateTimeFields = new HashSet<string>();

        public ExtendedQueryParser(Lucene.Net.Util.Version version, string f, Analyzer a) : base(version, f, a)
        {
        }

        public void AddNumericField(string fieldName)
        {
            this.numericFields.Add(fieldName);
        }

        public void AddDateTimeField(string fieldName)
        {
            this.dateTimeFields.Add(fieldName);
        }

        /// <summary>
        /// Only a top-level BooleanQuery is rewritten; a single term or range comes back as the
        /// base parser built it.
        /// </summary>
        public override Lucene.Net.Search.Query Parse(string query)
        {
            var result = base.Parse(query);
            if (result is BooleanQuery)
            {
                return TransformBooleanQuery((BooleanQuery)result);
            }
            return result;
        }

        /// <summary>
        /// A plain term on a numeric field becomes a one-value inclusive long range; non-integer
        /// text makes long.Parse throw.
        /// </summary>
        protected override Lucene.Net.Search.Query GetFieldQuery(string field, string queryText)
        {
            if (numericFields.Contains(field))
            {
                return NumericRangeQuery.NewLongRange(field, long.Parse(queryText), long.Parse(queryText), true, true);
            }
            return base.GetFieldQuery(field, queryText);
        }

        protected override Lucene.Net.Search.Query GetFieldQuery(string field, string queryText, int slop)
        {
            // The phrase form follows the same rule, so a quoted numeric value becomes an exact
            // long match and the slop is ignored.
            if (numericFields.Contains(field))
            {
                return NumericRangeQuery.NewLongRange(field, long.Parse(queryText), long.Parse(queryText), true, true);
            }
            return base.GetFieldQuery(field, queryText, slop);
        }

        /// <summary>
        /// For numeric fields "*" leaves that bound open, e.g. [5 TO *] matches values of 5 and up.
        /// Range bounds are parsed as long here, as are single terms.
        /// </summary>
        protected override Lucene.Net.Search.Query GetRangeQuery(string field, string part1, string part2, bool inclusive)
        {
            if (numericFields.Contains(field))
            {
                // A null bound leaves NewLongRange open on that side; the one inclusive flag
                // applies to both ends.
                long? start = null;
                long? end = null;
                if (part1 != "*")
                {
                    start = long.Parse(part1);
                }
                if (part2 != "*")
                {
                    end = long.Parse(part2);
                }
                return NumericRangeQuery.NewLongRange(field, start, end, inclusive, inclusive);
            }

            // Date bounds have no "*" handling: both must parse in the fixed layout, then
            // LuceneTimeHelper turns them into longs for a numeric range.
            if (dateTimeFields.Contains(field))
            {
                var start = DateTime.ParseExact(part1, ExtendedQueryParser.LuceneDateTimeFormatString, CultureInfo.InvariantCulture);
                var end = DateTime.ParseExact(part2, ExtendedQueryParser.LuceneDateTimeFormatString, CultureInfo.InvariantCulture);
                return NumericRangeQuery.NewLongRange(field, LuceneTimeHelper.GetDateTimeLong(start), LuceneTimeHelper.GetDateTimeLong(end), inclusive, inclusive);
            }

            return base.GetRangeQuery(field, part1, part2, inclusive);
        }

        protected override Lucene.Net.Search.Query GetPrefixQuery(string field, string termStr)
        {
            // The prefix text is run through the field's analyzer; if it yields tokens a, b and c,
            // the result requires exact terms a and b plus a prefix match on c.
            var tokenStream = Analyzer.ReusableTokenStream(field, new StringReader(termStr));
            // Prepares the reused stream before tokens are read from it.
            tokenStream.Reset();
            var terms = new List<string>();

            while (tokenStream.IncrementToken())
            {
                terms.Add(tokenStream.GetAttribute<ITermAttribute>().Term);
            }

            if (terms.Count > 1)
            {
                var last = terms[terms.Count - 1];
                terms.RemoveAt(terms.Count - 1);
                var q = new BooleanQuery();
                foreach (var term in terms)
                {
                    var tq = new TermQuery(new Term(field, term));
                    q.Add(new BooleanClause(tq, Occur.MUST));
                }

                // Any trailing "*" left on the last token is trimmed so it is not searched
                // literally.
                var pq = new PrefixQuery(new Term(field, last.TrimEnd('*')));
                q.Add(new BooleanClause(pq, Occur.MUST));
                return q;
            }
            
            // Zero or one token falls back to the base prefix query on the raw text.
            return base.GetPrefixQuery(field, termStr);
        }

        private Query TransformBooleanQuery(BooleanQuery query)
        {
            // Clauses are grouped by occur so the rewrite can be chosen from which kinds are
            // present.
            var shouldQueries = query.Clauses.Where(x => x.Occur == Occur.SHOULD).Select(x => x.Query).ToList();
            var mustQueries = query.Clauses.Where(x => x.Occur == Occur.MUST).Select(x => x.Query).ToList();
            var mustNotQueries = query.Clauses.Where(x => x.Occur == Occur.MUST_NOT).Select(x => x.Query).ToList();

            // Cases are checked in order: only MUST_NOT, then any MUST, then SHOULD without MUST.
            // A query with no clauses becomes a new empty BooleanQuery and loses its boost.
            var mustNotOnly = mustNotQueries.Any() && !mustQueries.Any() && !shouldQueries.Any();
            var mustIncluded = mustQueries.Any();
            var shouldIncluded = shouldQueries.Any();

            if (mustNotOnly)
            {
                // In Lucene a query made only of prohibited clauses matches nothing, so this case
                // needs a positive anchor.
                return HandleOnlyNot(mustNotQueries, query.Boost, query.MinimumNumberShouldMatch);
            }

            if (mustIncluded)
            {
                // With a MUST present, every clause keeps its own occur; the required clauses
                // supply the set that negations subtract from.
                return HandleMust(query, query.Boost, query.MinimumNumberShouldMatch);
            }

            if (shouldIncluded)
            {
                return HandleShould(shouldQueries, mustNotQueries, query.Boost, query.MinimumNumberShouldMatch);
            }

            return new BooleanQuery();
        }

        private BooleanQuery HandleOnlyNot(List<Query> notQueries, float boost, int minimumNumberShouldMatch)
        {
            // Anchoring on MatchAllDocsQuery gives the negations a full set to subtract from, so
            // NOT x returns every document lacking x.
            var result = new BooleanQuery() { Boost = boost, MinimumNumberShouldMatch = minimumNumberShouldMatch };
            result.Add(new MatchAllDocsQuery(), Occur.MUST);
            foreach (Query notQuery in notQueries)
            {
                // A nested boolean is rewritten from a clone so the parsed tree stays unchanged; a
                // plain query is added as parsed.
                var cloned = (Query)notQuery.Clone();
                if (cloned is BooleanQuery)
                {
                    result.Add(TransformBooleanQuery((BooleanQuery)cloned), Occur.MUST_NOT);
                    continue;
                }
                result.Add(notQuery, Occur.MUST_NOT);
            }
            return result;
        }

        private Query HandleMust(BooleanQuery originalQuery, float boost, int minimumNumberShouldMatch)
        {
            // Boost and minimum-should-match of the outer query carry over; nested booleans are
            // rewritten and other clauses cloned.
            var result = new BooleanQuery() { Boost = boost, MinimumNumberShouldMatch = minimumNumberShouldMatch };
            foreach (BooleanClause clause in originalQuery.Clauses)
            {
                if (clause.Query is BooleanQuery)
                {
                    result.Add(TransformBooleanQuery((BooleanQuery)clause.Query), clause.Occur);
                    continue;
                }
                result.Add((Query)clause.Query.Clone(), clause.Occur);
            }
            return result;
        }

        private Query HandleShould(List<Query> shouldQueries, List<Query> mustNotQueries, float boost, int minimumNumberShouldMatch)
        {
            var result = new BooleanQuery() { Boost = boost, MinimumNumberShouldMatch = minimumNumberShouldMatch };
            foreach (Query shouldQuery in shouldQueries)
            {
                if (shouldQuery is BooleanQuery)
                {
                    result.Add(TransformBooleanQuery((BooleanQuery)shouldQuery), Occur.SHOULD);
                    continue;
                }
                result.Add((Query)shouldQuery.Clone(), Occur.SHOULD);
            }

            // Each negation becomes its own optional clause "all documents except x". So "a OR NOT
            // b", parsed as SHOULD a and MUST_NOT b, returns documents with a or without b, not
            // just a without b.
            foreach (Query mustNotQuery in mustNotQueries)
            {
                var cloned = (Query)mustNotQuery.Clone();
                var boolQuery = new BooleanQuery() { Boost = mustNotQuery.Boost };
                boolQuery.Add(new MatchAllDocsQuery(), Occur.MUST);
                if (cloned is BooleanQuery)
                {
                    // The nested minimum-should-match moves to the wrapper and is reset to zero on
                    // the clone before it is rewritten.
                    boolQuery.MinimumNumberShouldMatch = ((BooleanQuery)cloned).MinimumNumberShouldMatch;
                    ((BooleanQuery)cloned).MinimumNumberShouldMatch = 0;
                    boolQuery.Add(TransformBooleanQuery((BooleanQuery)cloned), Occur.MUST_NOT);
                }
                else
                {
                    boolQuery.Add(cloned, Occur.MUST_NOT);
                }
                
                result.Add(boolQuery, Occur.SHOULD);
            }
            return result;
        }
    }
}
