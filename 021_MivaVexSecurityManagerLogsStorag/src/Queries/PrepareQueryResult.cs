/*
 * Pairs the parsed Lucene query with the user's original query text for display.
 */
using Lucene.Net.Search;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    internal class PrepareQueryResult
    {
        public Query Query { get; set; }
        public string DisplayQuery { get; set; }
    }
}
