/*
 * User activity for one object: top users, device usage, weekday distribution, an activity
 * percentage and visitor counts per date.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SingleObjectUserActivityViewModel : ISpAnalyticsSingleObjectSubReportViewModel
    {
        public List<TopUserViewModel> TopUsers { get; set; }
        public List<DeviceUsageViewModel> DeviceAccess { get; set; }
        public SiteVisitsWeeklyDistributionViewModel VisitsByWeekDay { get; set; }
        public double UserActivityPercentage { get; set; }
        public Dictionary<string, int> VisitorsByDate { get; set; }
        /// <summary>
        /// If TopUsers is null, the null-conditional makes the comparison null == 0, which is
        /// false. So a missing list is not empty, and only an existing list with no items is.
        /// </summary>
        public bool IsEmpty => TopUsers?.Count == 0;
    }
}
