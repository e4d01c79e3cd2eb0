/*
 * Holds the single object activity report's result: hit and visitor totals, top users, pages and
 * documents, device and weekday breakdowns, and per-date series of hits, visitors and unique items
 * visited.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class SingleObjectActivityReportResult
    {
        public int HitsTotal { get; set; }
        public int UniqueVisitorsCount { get; set; }
        public int DocumentHitsTotal { get; set; }
        public int UniqueDocumentsCount { get; set; }
        /// <summary>
        /// Nullable, so it stays null when the response carries no value for it.
        /// </summary>
        public DateTime? LastActivity { get; set; }
        public int PageHitsTotal { get; set; }
        public int UniquePagesCount { get; set; }
        public List<TopUser> TopUsers { get; set; }
        public IEnumerable<TopVisitedObjectEntry> TopPages { get; set; }
        public IEnumerable<TopVisitedObjectEntry> TopDocuments { get; set; }
        public List<DeviceUsage> DeviceAccess { get; set; }
        public SiteVisitsWeeklyDistribution VisitsByWeekDay { get; set; }
        public List<DateVisit> HitsByDate { get; set; }
        public List<DateVisit> VisitorsByDate { get; set; }
        public List<DateVisit> UniqueDocumentsVisitedByDate { get; set; }
        public List<DateVisit> UniquePagesVisitedByDate { get; set; }

        /// <summary>
        /// The same shape nested for a second, narrower range; it stays null unless the response
        /// fills it.
        /// </summary>
        public SingleObjectActivityReportResult SubRangeResult { get; set; }
    }
}
