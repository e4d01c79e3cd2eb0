// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System;
using LD = Lucene48::Lucene.Net.Documents;

namespace Lucene.Net.Documents
{
    /// <summary>A text field: stored, indexed through the analyzer, or both.</summary>
    public sealed class Field : IFieldable
    {
        private readonly Store _store;
        private readonly Index _index;

        public Field(string name, string value, Store store, Index index)
        {
            if (store == Store.NO && index == Index.NO)
                throw new ArgumentException("it doesn't make sense to have a field that is neither indexed nor stored");
            Name = name;
            StringValue = value;
            _store = store;
            _index = index;
        }

        public string Name { get; }

        public string StringValue { get; }

        internal LD.Field ToLucene48()
        {
            if (_index == Index.NO)
                return new LD.StoredField(Name, StringValue);
            return new LD.TextField(Name, StringValue, _store == Store.YES ? LD.Field.Store.YES : LD.Field.Store.NO);
        }

        public enum Store
        {
            YES,
            NO
        }

        public enum Index
        {
            NO,
            ANALYZED
        }
    }
}
