/*
 * Holds one value for a Lucene index entry, paired with a descriptor built from the name, type,
 * stored flag and behaviour. The name, type, behaviour and stored properties read through that
 * descriptor, so it is their single source once constructed.
 */
using MivaVex.SecurityManager.Base.Audit;
using MivaVex.SecurityManager.LogsStorage.Fields;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields
{
    internal class LuceneIndexField : IIndexField
    {
        public string Name => FieldDescriptor.Name;

        public string Value { get; }

        public IIndexFieldDescriptor FieldDescriptor { get; }

        public IndexFieldBehaviourEnum IndexFieldBehaviour => FieldDescriptor.IndexFieldBehaviour;

        public IndexFieldTypeEnum IndexFieldType => FieldDescriptor.IndexFieldType;

        public bool IsStored => FieldDescriptor.IsStored;

        public LuceneIndexField(string name, string value, IndexFieldTypeEnum indexFieldType, bool isStored, IndexFieldBehaviourEnum indexFieldBehaviour)
        {
            FieldDescriptor = new LuceneIndexFieldDescriptor(name, indexFieldType, isStored, indexFieldBehaviour);
            Value = value;
        }
    }
}
