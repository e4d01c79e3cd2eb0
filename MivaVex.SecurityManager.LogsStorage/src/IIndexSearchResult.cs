using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.LogsStorage
{
    /// <summary>
    /// The rows a search returned, and how many rows matched in all.
    /// </summary>
    public interface IIndexSearchResult
    {
        Guid SearchRequestID { get; set; }
        List<IIndexSearchResultRow> Results { get; }
        TimeSpan SearchTime { get; }
        int TotalHits { get; }
        bool Canceled { get; }
        string RewrittenDisplayQuery { get; }
    }
}
