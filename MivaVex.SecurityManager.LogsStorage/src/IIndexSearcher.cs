using System;
using System.Threading;
using MivaVex.SecurityManager.Base.Enums.Audit;

namespace MivaVex.SecurityManager.LogsStorage
{
    /// <summary>
    /// Searches the logs index, either for one row by its id or by a query over a date range.
    /// </summary>
    public interface IIndexSearcher
    {
        IIndexSearchResult Search(int rowId, CancellationToken cancellationToken);

        IIndexSearchResult Search(string query, DateTime dateFrom, DateTime dateTo, CancellationToken cancellationToken, FieldSelectorTypeEnum fieldSelectorType);

        IIndexSearchResult Search(string query, int maxResultsToReturn, DateTime dateFrom, DateTime dateTo, CancellationToken cancellationToken);

        IIndexSearchResult Search(string query, int maxResultsToReturn, DateTime dateFrom, DateTime dateTo, CancellationToken cancellationToken, FieldSelectorTypeEnum fieldSelectorType);
    }
}
