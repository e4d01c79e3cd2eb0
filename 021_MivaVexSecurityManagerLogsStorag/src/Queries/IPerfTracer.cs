/*
 * Takes one query timing record: when, user query, index query, time spent.
 */
using System;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    public interface IPerfTracer
    {
        void WriteQueryStat(DateTime timeGenerated, string userQuery, string actualQueryOnIndex, TimeSpan timeSpent);
    }
}
