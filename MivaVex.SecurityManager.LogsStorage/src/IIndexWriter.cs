using System.Collections.Generic;
using MivaVex.SecurityManager.LogsStorage.Fields;

namespace MivaVex.SecurityManager.LogsStorage
{
    /// <summary>
    /// Writes log entries into the index. An entry goes to the partition of its CreationTime
    /// field; Commit makes the written entries durable and visible to searches.
    /// </summary>
    public interface IIndexWriter
    {
        void AddLogEntry(IEnumerable<IIndexField> fields);

        void Commit();

        IndexStats GetIndexStats();
    }
}
