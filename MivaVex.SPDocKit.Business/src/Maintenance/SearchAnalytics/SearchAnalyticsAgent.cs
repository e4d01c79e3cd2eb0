/*
 * A farm job of type SearchAnalytics; its Run is FarmJobAgent's farm check and status log entry.
 */
using MivaVex.Common.SystemJobs;

namespace MivaVex.SPDocKit.Business.Maintenance.SearchAnalytics
{
    public class SearchAnalyticsAgent : FarmJobAgent
    {
        public override SystemJobTypeEnum JobType
        {
            get { return SystemJobTypeEnum.SearchAnalytics; }
        }
    }
}
