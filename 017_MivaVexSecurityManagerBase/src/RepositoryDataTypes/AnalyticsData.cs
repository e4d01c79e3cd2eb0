using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// Visits of a SharePoint object over the last 30 days. The chart dictionaries start with one
    /// key per day (UTC, in DateFormat) at 0, so a day without visits still shows on the chart;
    /// the audit services count only into these keys.
    /// </summary>
    public class AnalyticsData
    {
        public const string DateFormat = "yyyy-MM-dd";

        private const int DaysInChart = 30;

        public int ConnectedSiteCollectionID { get; set; }
        public DateTime? LastModified { get; set; }
        public DateTime? LastVisited { get; set; }
        public int SiteHits { get; set; }
        public int UniqueVisitors { get; set; }
        public int FilesViewed { get; set; }
        public Dictionary<string, int> HitsChartData { get; set; } = createChartDays();
        public Dictionary<string, int> UniqueVisitorsChartData { get; set; } = createChartDays();

        private static Dictionary<string, int> createChartDays()
        {
            var days = new Dictionary<string, int>();
            DateTime today = DateTime.UtcNow.Date;

            for (int i = DaysInChart; i >= 0; i--)
            {
                days[today.AddDays(-i).ToString(DateFormat)] = 0;
            }

            return days;
        }
    }
}
