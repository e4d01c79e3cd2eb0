// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System;
using L = Lucene48::Lucene.Net.Search;

namespace Lucene.Net.Search
{
    /// <summary>Builds ranges over fields indexed as numbers; a null bound leaves that end open.</summary>
    public static class NumericRangeQuery
    {
        public static NumericRangeQuery<long> NewLongRange(string field, long? min, long? max, bool minInclusive, bool maxInclusive)
        {
            return new NumericRangeQuery<long>(field, min, max, minInclusive, maxInclusive);
        }

        public static NumericRangeQuery<int> NewIntRange(string field, int? min, int? max, bool minInclusive, bool maxInclusive)
        {
            return new NumericRangeQuery<int>(field, min, max, minInclusive, maxInclusive);
        }
    }

    /// <summary>A range of long or int values (precision step 4, as both versions default to).</summary>
    public sealed class NumericRangeQuery<T> : Query
        where T : struct, IComparable<T>
    {
        private readonly T? _min;
        private readonly T? _max;
        private readonly bool _minInclusive;
        private readonly bool _maxInclusive;

        internal NumericRangeQuery(string field, T? min, T? max, bool minInclusive, bool maxInclusive)
        {
            Field = field;
            _min = min;
            _max = max;
            _minInclusive = minInclusive;
            _maxInclusive = maxInclusive;
        }

        public string Field { get; }

        internal override L.Query CreateLucene48()
        {
            if (typeof(T) == typeof(long))
                return L.NumericRangeQuery.NewInt64Range(Field, (long?)(object)_min, (long?)(object)_max, _minInclusive, _maxInclusive);
            return L.NumericRangeQuery.NewInt32Range(Field, (int?)(object)_min, (int?)(object)_max, _minInclusive, _maxInclusive);
        }
    }
}
