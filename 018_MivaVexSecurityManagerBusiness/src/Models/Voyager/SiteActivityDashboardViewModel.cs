/*
 * Site-activity section of an analytics dashboard: total user hits, per-site activity rows,
 * per-site hit history, and a single-selection flag.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SiteActivityDashboardViewModel : ISpAnalyticsDashboardSubReportViewModel
    {
        public int TotalUserHits { get; set; }
        public List<SiteActivityViewModel> SiteActivities { get; set; }
        /// <summary>
        /// Empty only when TotalUserHits is zero, whatever the lists hold.
        /// </summary>
        public bool IsEmpty => TotalUserHits == 0;
        public IEnumerable<SiteHitHistoryViewModel> SitesHitHistory { get; set; }
        public bool IsSingleSelection { get; set; }
    }
}
