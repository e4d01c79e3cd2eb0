using System;

namespace MivaVex.SecurityManager.LogsStorage.Base
{
    /// <summary>
    /// Hands out one writer per manager, made on the first request, and forgets it when the
    /// resources are released.
    /// </summary>
    public abstract class LogsStorageManagerBase : ILogsStorageManager
    {
        private readonly object _writerLock = new object();
        private IIndexWriter _writer;

        public IIndexWriter GetIndexWriterInstance()
        {
            lock (_writerLock)
                return _writer ??= CreateIndexWriter();
        }

        public abstract IIndexSearcher GetIndexSearcherInstance(Func<string, object, object> valueMapper);

        public virtual void ReleaseResources()
        {
            lock (_writerLock)
                _writer = null;
        }

        protected abstract IIndexWriter CreateIndexWriter();
    }
}
