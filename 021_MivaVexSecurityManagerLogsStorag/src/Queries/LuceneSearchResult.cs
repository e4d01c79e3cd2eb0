/*
 * Carries the outcome of one index search: the request id, the returned rows, the total hit count,
 * the elapsed time, whether the search was canceled, and the query text to show the user. Only
 * SearchRequestID can change after construction.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.LogsStorage.Fields;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    public class LuceneSearchResult : IIndexSearchResult
    {
        public LuceneSearchResult(Guid searchRequestID, List<IIndexSearchResultRow> searchResult, int totalHits, TimeSpan searchTime, bool canceled, string rewritenDisplayQuery)
        {
            RewrittenDisplayQuery = rewritenDisplayQuery;
            SearchRequestID = searchRequestID;
            Results = searchResult;
            TotalHits = totalHits;
            SearchTime = searchTime;
            Canceled = canceled;
        }

        #region IIndexSearchResult Members

        public Guid SearchRequestID { get; set; }
        public List<IIndexSearchResultRow> Results { get; }
        public TimeSpan SearchTime { get; }
        /// <summary>
        /// Counts every hit the collector saw, so it can exceed Results.Count when rows are capped.
        /// </summary>
        public int TotalHits { get; }
        public bool Canceled { get; }

        public string RewrittenDisplayQuery { get; }

        #endregion

        public override string ToString() =>
            $"{nameof(SearchTime)}: {SearchTime}, {nameof(TotalHits)}: {TotalHits}, {nameof(Canceled)}: {Canceled}";
    }
}
