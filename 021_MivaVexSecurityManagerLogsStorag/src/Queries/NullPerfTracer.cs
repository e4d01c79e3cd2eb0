/*
 * A tracer that ignores every query stat it is given; LuceneSearcher uses it until another tracer
 * is assigned.
 */
using System;
using MivaVex.SecurityManager.LogsStorage.Fields;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    internal class NullPerfTracer : IPerfTracer
    {
        public void WriteQueryStat(DateTime timeGenerated, string userQuery, string actualQueryOnIndex, TimeSpan timeSpent)
        {
        }
    }
}
