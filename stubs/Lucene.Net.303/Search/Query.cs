// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System;
using Lucene.Net.Index;
using L = Lucene48::Lucene.Net.Search;

namespace Lucene.Net.Search
{
    /// <summary>
    /// A query tree that callers build and take apart with the 3.0.3 classes; it is turned into a
    /// 4.8 query when it runs, and 4.8 parser output is turned back into it.
    /// </summary>
    public abstract class Query : ICloneable
    {
        public float Boost { get; set; } = 1f;

        public virtual object Clone() => MemberwiseClone();

        internal abstract L.Query CreateLucene48();

        internal L.Query ToLucene48()
        {
            var query = CreateLucene48();
            query.Boost = Boost;
            return query;
        }

        public override string ToString() => ToLucene48().ToString();

        internal static Query FromLucene48(L.Query query)
        {
            Query result;
            switch (query)
            {
                case null:
                    return null;
                case L.BooleanQuery booleanQuery:
                    var converted = new BooleanQuery { MinimumNumberShouldMatch = booleanQuery.MinimumNumberShouldMatch };
                    foreach (var clause in booleanQuery.Clauses)
                        converted.Add(FromLucene48(clause.Query), (Occur)clause.Occur);
                    result = converted;
                    break;
                case L.TermQuery termQuery:
                    result = new TermQuery(new Term(termQuery.Term.Field, termQuery.Term.Text));
                    break;
                case L.PrefixQuery prefixQuery:
                    result = new PrefixQuery(new Term(prefixQuery.Prefix.Field, prefixQuery.Prefix.Text));
                    break;
                case L.MatchAllDocsQuery _:
                    result = new MatchAllDocsQuery();
                    break;
                case L.NumericRangeQuery<long> longRange:
                    result = new NumericRangeQuery<long>(longRange.Field, longRange.Min, longRange.Max, longRange.IncludesMin, longRange.IncludesMax);
                    break;
                case L.NumericRangeQuery<int> intRange:
                    result = new NumericRangeQuery<int>(intRange.Field, intRange.Min, intRange.Max, intRange.IncludesMin, intRange.IncludesMax);
                    break;
                default:
                    result = new Lucene48Query(query);
                    break;
            }
            result.Boost = query.Boost;
            return result;
        }
    }
}
