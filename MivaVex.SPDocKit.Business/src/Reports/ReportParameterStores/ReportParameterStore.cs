/*
 * Keeps report parameters in one process-wide instance backed by a thread-safe dictionary;
 * Invalidate empties it.
 */
using System.Collections.Concurrent;

namespace MivaVex.SPDocKit.Business.Reports.ReportParameterStores
{
    /// <summary>
    /// The report parameters read from the settings, kept until invalidated.
    /// </summary>
    public class ReportParameterStore
    {
        private static readonly ReportParameterStore _instance = new ReportParameterStore();

        /// <summary>
        /// ConcurrentDictionary lets Invalidate's Clear run while other threads use the store,
        /// without a lock.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _parameters = new ConcurrentDictionary<string, object>();

        public static ReportParameterStore Instance
        {
            get { return _instance; }
        }

        public void Invalidate()
        {
            _parameters.Clear();
        }
    }
}
