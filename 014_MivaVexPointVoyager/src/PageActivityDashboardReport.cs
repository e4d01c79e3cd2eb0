/*
 * Holds the page activity dashboard report's result: hit and unique-page totals, each site's hits
 * by date, and the top pages.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class PageActivityDashboardReport
    {
        public int PageHitsTotal { get; set; }
        public int UniquePagesCount { get; set; }
        public IEnumerable<SiteHitHistory> SitesHitHistory { get; set; }
        public IEnumerable<TopVisitedObjectEntry> TopPages { get; set; }
    }
}
