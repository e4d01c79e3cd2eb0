using System;

namespace MivaVex.SecurityManager.SPO.Statistics
{
    /// <summary>
    /// Sets the statistics collector for the current thread until disposed. Being thread-static,
    /// async code resuming on another thread records nothing or into another scope.
    /// </summary>
    public class CSOMStatisticsScope : IDisposable
    {
        //keep track of the request statistics of the current thread
        [ThreadStatic]
        private static CSOMStatistics _statistics;

        public CSOMStatisticsScope(CSOMStatistics loadProfile)
        {
            // A new scope replaces any outer one on this thread, and disposing it clears to null
            // instead of restoring the outer one.
            _statistics = loadProfile;
        }

        //a static property that lets the logging punch in info
        public static CSOMStatistics Statistics
        {
            get { return _statistics; }
        }

        //allow the helper to notate a throttling event occurred in the profile
        internal static void IncrementThrottledRequests()
        {
            // All recorders do nothing when no scope is active.
            if (_statistics != null)
            {
                _statistics.RequestsThrottled++;
            }
        }

        //allow the helper to notate a wait event occurred in the profile
        internal static void AddThrottledWaitTime(int waitTime)
        {
            if (_statistics != null)
            {
                _statistics.ThrottledWaitTime += waitTime;
            }
        }
        //allow the helper to notate when a reqeust took place in the profile
        internal static void AddTotalRequestTime(double totalMilliseconds)
        {
            if (_statistics != null)
            {
                _statistics.TotalRequestTime += totalMilliseconds;
            }
        }
        //allow the helper to notate when a reqeust took place in the profile
        internal static void IncrementTotalRequests()
        {
            if (_statistics != null)
            {
                _statistics.TotalRequests++;
            }
        }

        public void Dispose()
        {
            // Clears the current thread's collector, which may not be the thread that created the
            // scope.
            _statistics = null;
        }
    }
}
