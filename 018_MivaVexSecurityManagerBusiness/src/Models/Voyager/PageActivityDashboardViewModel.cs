/*
 * Page-activity section of an analytics dashboard, holding page totals, per-site hit history and
 * top pages.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class PageActivityDashboardViewModel : ISpAnalyticsDashboardSubReportViewModel
    {
        public int PageHitsTotal { get; set; }
        public int UniquePagesCount { get; set; }
        public IEnumerable<SiteHitHistoryViewModel> SitesHitHistory { get; set; }
        public List<TopVisitedObjectEntryViewModel> TopPages { get; set; }
        /// <summary>
        /// True only when both the hit total and the unique page count are zero.
        /// </summary>
        public bool IsEmpty => PageHitsTotal == 0 && UniquePagesCount == 0;
    }
}
