using MivaVex.SecurityManager.Base.Audit;

namespace MivaVex.SecurityManager.LogsStorage.Fields
{
    /// <summary>
    /// How a field of the log entries is kept: its type, whether it is stored, and how it is indexed.
    /// </summary>
    public interface IIndexFieldDescriptor
    {
        string Name { get; }
        IndexFieldTypeEnum IndexFieldType { get; }
        bool IsStored { get; }
        IndexFieldBehaviourEnum IndexFieldBehaviour { get; }
    }
}
