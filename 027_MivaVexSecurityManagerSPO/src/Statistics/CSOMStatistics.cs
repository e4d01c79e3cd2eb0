/*
 * Plain counters filled through CSOMStatisticsScope by RetryHelper; both time totals are in
 * milliseconds.
 */
namespace MivaVex.SecurityManager.SPO.Statistics
{
    public class CSOMStatistics
    {
        public int RequestsThrottled { get; set; }
        public double ThrottledWaitTime { get; set; }
        public double TotalRequestTime { get; set; }
        public int TotalRequests { get; set; }
    }
}
