/*
 * A farm job of type SharePointAnalytics; its run is the one FarmJobAgent defines.
 */
using MivaVex.Common.SystemJobs;

namespace MivaVex.SPDocKit.Business.Maintenance.Analytics
{
    public class AnalyticsAgent : FarmJobAgent
    {
        public override SystemJobTypeEnum JobType
        {
            get { return SystemJobTypeEnum.SharePointAnalytics; }
        }
    }
}
