using System.Collections.Generic;

namespace MivaVex.SecurityManager.LogsStorage
{
    /// <summary>
    /// One stored log entry: its id in the index and its fields by name.
    /// </summary>
    public interface IIndexSearchResultRow
    {
        int RowID { get; set; }
        Dictionary<string, IIndexSearchResultField> Fields { get; set; }
    }
}
