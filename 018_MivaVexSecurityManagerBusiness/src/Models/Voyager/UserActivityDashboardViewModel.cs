/*
 * User-activity section of an analytics dashboard: visitor list and count, top users, device
 * usage, weekday distribution, per-site hit history and an activity percentage.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class UserActivityDashboardViewModel: ISpAnalyticsDashboardSubReportViewModel
    {
        /// <summary>
        /// Decided by UniqueVisitorsCount alone, so a filled Visitors list with a zero count still
        /// reads as empty.
        /// </summary>
        public bool IsEmpty => UniqueVisitorsCount == 0;
        public int UniqueVisitorsCount { get; set; }
        public List<string> Visitors { get; set; }
        public List<TopUserViewModel> TopUsers { get; set; }
        public List<DeviceUsageViewModel> DeviceAccess { get; set; }
        public SiteVisitsWeeklyDistributionViewModel VisitsByWeekDay { get; set; }
        public IEnumerable<SiteHitHistoryViewModel> SitesHitHistory { get; set; }
        public double UserActivityPercentage { get; set; }
    }
}
