/*
 * An immutable description of one index field: its name, value type, whether the value is stored
 * and how it is indexed, all fixed at construction.
 */
using MivaVex.SecurityManager.Base.Audit;
using MivaVex.SecurityManager.LogsStorage.Fields;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields
{
    public class LuceneIndexFieldDescriptor : IIndexFieldDescriptor
    {
        public LuceneIndexFieldDescriptor(string name, IndexFieldTypeEnum indexFieldType, bool isStored, IndexFieldBehaviourEnum indexFieldBehaviour)
        {
            Name = name;
            IndexFieldType = indexFieldType;
            IsStored = isStored;
            IndexFieldBehaviour = indexFieldBehaviour;
        }

        public string Name { get; }

        /// <summary>
        /// LuceneIndexReader uses this type to pick out the Numeric and DateTime field names by
        /// Name.
        /// </summary>
        public IndexFieldTypeEnum IndexFieldType { get; }

        public bool IsStored { get; }

        public IndexFieldBehaviourEnum IndexFieldBehaviour { get; }
    }
}
