/*
 * Runs subscription and scheduled-report actions as asynchronous operations, and each one reports
 * progress through a notifier. Start, pause, delete and send-now share one action-request DTO
 * type, while editing takes the subscription's own info DTO instead.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.ReportScheduling;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Business.Subscriptions
{
    public interface IScheduledReportsManager
    {
        Task StartSubscription(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequestDTO, IProgressNotifier progressNotifier);
        Task PauseSubscription(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequestDTO, IProgressNotifier progressNotifier);
        /// <summary>
        /// Deletion serves both subscriptions and reports through the same request type.
        /// </summary>
        Task DeleteSubscriptionOrReport(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequestDTO, IProgressNotifier progressNotifier);
        Task SendSubscriptionNow(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequestDTO, IProgressNotifier progressNotifier);
        Task EditSubscription(SubscriptionInfoDTO subscriptionInfo, IProgressNotifier progressNotifier);
    }
}
