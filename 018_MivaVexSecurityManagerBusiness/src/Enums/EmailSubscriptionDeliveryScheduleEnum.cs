/*
 * Delivery schedules numbered 1–6 with NoSchedule as 1, so the default value 0 matches no member.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum EmailSubscriptionDeliveryScheduleEnum
    {
        NoSchedule = 1,
        Daily = 2,
        Weekly = 3,
        Monthly = 4,
        Quarterly = 5,
        ImmediatelyAfterSnapshotCompletion = 6
    }
}
