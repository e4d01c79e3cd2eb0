/*
 * A Lucene IndexWriter subclass for one partition; its only constructor forwards the directory,
 * analyzer and field length limit to the base writer.
 */
using Lucene.Net.Analysis;
using Lucene.Net.Index;
using Lucene.Net.Store;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// The writer of one partition.
    /// </summary>
    internal class AdvancedIndexWriter : IndexWriter
    {
        public AdvancedIndexWriter(Directory directory, Analyzer analyzer, MaxFieldLength maxFieldLength)
            : base(directory, analyzer, maxFieldLength)
        {
        }
    }
}
