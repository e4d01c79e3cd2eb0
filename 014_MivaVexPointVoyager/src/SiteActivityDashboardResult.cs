/*
 * Holds the site activity dashboard's result: total user hits, each site's hits by date, and one
 * SiteActivity row per site with its hit and unique visitor counts.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class SiteActivityDashboardResult
    {
        public int TotalUserHits { get; set; }
        public List<SiteHitHistory> SiteVisits { get; set; }
        public List<SiteActivity> SiteActivities { get; set; }
    }

    public class SiteActivity
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string SiteId { get; set; }
        public int Hits { get; set; }
        public int UniqueVisitorsCount { get; set; }
    }
}
