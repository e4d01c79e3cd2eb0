/*
 * The dashboard sub-report shape: an emptiness check plus a settable sequence of site hit
 * histories.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    public interface ISpAnalyticsDashboardSubReportViewModel
    {
        bool IsEmpty { get; }

        IEnumerable<SiteHitHistoryViewModel> SitesHitHistory { get; set; }
    }
}
