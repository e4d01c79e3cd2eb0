// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System.Globalization;
using LD = Lucene48::Lucene.Net.Documents;

namespace Lucene.Net.Documents
{
    /// <summary>A long indexed as prefix-coded terms, so numeric range queries find it.</summary>
    public sealed class NumericField : IFieldable
    {
        private readonly Field.Store _store;
        private readonly bool _index;
        private long _value;

        public NumericField(string name, Field.Store store, bool index)
        {
            Name = name;
            _store = store;
            _index = index;
        }

        public string Name { get; }

        public string StringValue => _value.ToString(CultureInfo.InvariantCulture);

        public NumericField SetLongValue(long value)
        {
            _value = value;
            return this;
        }

        internal LD.Field ToLucene48()
        {
            if (!_index)
                return new LD.StoredField(Name, _value);
            return new LD.Int64Field(Name, _value, _store == Field.Store.YES ? LD.Field.Store.YES : LD.Field.Store.NO);
        }
    }
}
