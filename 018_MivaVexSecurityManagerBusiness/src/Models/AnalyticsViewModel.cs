using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;

namespace MivaVex.SecurityManager.Business.Models
{
    /// <summary>
    /// The analytics of a site or group: the audit figures of the last 30 days, mapped from
    /// AnalyticsData, with the site's size, file count and workload activity set by the report.
    /// </summary>
    [TypeScript]
    public class AnalyticsViewModel
    {
        public int ConnectedSiteCollectionID { get; set; }
        [TypeScriptIsNullable]
        public DateTime? LastModified { get; set; }
        [TypeScriptIsNullable]
        public DateTime? LastVisited { get; set; }
        public int SiteHits { get; set; }
        public int UniqueVisitors { get; set; }
        public int FilesViewed { get; set; }
        public Dictionary<string, int> HitsChartData { get; set; }
        public Dictionary<string, int> UniqueVisitorsChartData { get; set; }

        [TypeScriptIsNullable]
        public double? Size { get; set; }
        public int Files { get; set; }
        public ActivityDateTime SharePointActivity { get; set; }
        public ActivityDateTime ExchangeActivity { get; set; }
        public ActivityDateTime YammerActivity { get; set; }
        public ActivityDateTime TeamsActivity { get; set; }
        public bool IsTeamsChatActivityEnabled { get; set; }
    }
}
