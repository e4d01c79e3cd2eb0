using MivaVex.Common.SystemJobs;
using MivaVex.SPCommon.Maintenance;
using MivaVex.SPDocKit.Business.AppDomainWrappers;

namespace MivaVex.SPDocKit.Business.Maintenance.SubscriptionJob
{
    /// <summary>
    /// Sends the subscriptions that go out on the job's schedule.
    /// </summary>
    public class SendSubscriptionsAgent : SystemJobAgent
    {
        public override SystemJobTypeEnum JobType
        {
            get { return SystemJobTypeEnum.SendSubscriptions; }
        }

        public override void Run()
        {
            new SubscriptionSenderWrapper().SendSubscriptions();
        }
    }
}
