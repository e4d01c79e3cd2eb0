using System;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// A partition's write lock is held by another writer, usually another process.
    /// </summary>
    public class LuceneIndexInUseException : Exception
    {
        public LuceneIndexInUseException() : base("The index is in use by another writer.")
        {
        }
    }
}
