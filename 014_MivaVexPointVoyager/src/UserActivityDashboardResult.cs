/*
 * Holds the user activity dashboard's result: unique visitor count and names, top users, device
 * and weekday breakdowns, and each site's hits by date.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class UserActivityDashboardResult
    {
        public int UniqueVisitorsCount { get; set; }
        public List<string> Visitors { get; set; }
        public List<TopUser> TopUsers { get; set; }
        public List<DeviceUsage> DeviceAccess { get; set; }
        public SiteVisitsWeeklyDistribution VisitsByWeekDay { get; set; }
        public List<SiteHitHistory> SitesHitHistory { get; set; }
    }
}
