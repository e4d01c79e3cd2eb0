/*
 * Lazily creates one process-wide MemoryCache named point-cache, using double-checked locking so
 * concurrent first callers all get the same instance.
 */
using System.Collections.Specialized;
using System.Runtime.Caching;

namespace MivaVex.SecurityManager.SPO.Caching
{
    public class MemoryCacheFactory
    {
        private static readonly object initLock = new object();

        private static MemoryCache _cache;

        public static MemoryCache Instance()
        {
            if (_cache == null)
            {
                lock (initLock)
                {
                    if (_cache == null)
                    {
                        NameValueCollection configuration = new NameValueCollection();
                        // This string is passed to MemoryCache as its pollingInterval setting.
                        configuration.Add("pollingInterval", "30:00:00");

                        _cache = new MemoryCache("point-cache", configuration);
                    }
                }
            }

            return _cache;
        }
    }
}
