/*
 * Document-activity section of an analytics dashboard, holding hit totals, per-site hit history,
 * top documents and top visitors.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class DocumentActivityDashboardViewModel : ISpAnalyticsDashboardSubReportViewModel
    {
        public int DocumentHitsTotal { get; set; }
        public int UniqueDocumentsCount { get; set; }
        /// <summary>
        /// True only when both totals are zero. The lists are not checked, so zero totals with
        /// filled lists still count as empty.
        /// </summary>
        public bool IsEmpty => DocumentHitsTotal == 0 && UniqueDocumentsCount == 0;
        public IEnumerable<SiteHitHistoryViewModel> SitesHitHistory { get; set; }
        public List<TopVisitedObjectEntryViewModel> TopDocuments { get; set; }
        public IEnumerable<TopUserViewModel> TopVisitors { get; set; }
    }
}
