/*
 * A farm job of type GovernanceAgent, running the farm check and log entry FarmJobAgent defines.
 */
using MivaVex.Common.SystemJobs;

namespace MivaVex.SPDocKit.Business.Maintenance
{
    public class GovernanceAgent : FarmJobAgent
    {
        public override SystemJobTypeEnum JobType
        {
            get { return SystemJobTypeEnum.GovernanceAgent; }
        }
    }
}
