using System;

namespace MivaVex.SecurityManager.LogsStorage
{
    /// <summary>
    /// Owns one logs index and hands out its writer and searchers.
    /// </summary>
    public interface ILogsStorageManager
    {
        IIndexWriter GetIndexWriterInstance();

        /// <summary>
        /// The value mapper turns a stored value of the named field into the value shown.
        /// </summary>
        IIndexSearcher GetIndexSearcherInstance(Func<string, object, object> valueMapper);

        void ReleaseResources();
    }
}
