using MivaVex.SecurityManager.Base.Audit;

namespace MivaVex.SecurityManager.LogsStorage.Fields
{
    /// <summary>
    /// One value of a log entry, as text, with the descriptor that says how it is kept.
    /// </summary>
    public interface IIndexField
    {
        string Name { get; }
        string Value { get; }
        IIndexFieldDescriptor FieldDescriptor { get; }
        IndexFieldBehaviourEnum IndexFieldBehaviour { get; }
        IndexFieldTypeEnum IndexFieldType { get; }
        bool IsStored { get; }
    }
}
