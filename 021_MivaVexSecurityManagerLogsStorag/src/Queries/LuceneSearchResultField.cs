/*
 * One named value of a search result, fixed at construction; ToString renders it as "Name: Value",
 * for example "Count: 3".
 */
namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    internal class LuceneSearchResultField : IIndexSearchResultField
    {
        public LuceneSearchResultField(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        public override string ToString() => $"{Name}: {Value}";
    }
}
