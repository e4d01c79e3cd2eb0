/*
 * Declares the scheduled report subscription workflow: creating, updating, pausing, starting and
 * deleting subscriptions, supplying dialog contexts, and generating and sending reports. Sending
 * is split into steps. A due check runs through ShouldSendSubscriptionNow, generation through
 * GenerateAndSendReports, and the outcome is recorded with MarkSubscriptionSent or
 * MarkSubscriptionDeliveryFailed.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.ReportScheduling;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IScheduledReportsService
    {
        /// <summary>
        /// A synchronous check against a license edition value of type LEE.
        /// </summary>
        bool AreScheduledReportsAllowedToRun(LEE licenseEdition);

        Task<List<SubscriptionInfo>> GetAllSubscriptionsForTenant(int tenantId);

        Task<ScheduleReportContextDTO> GetScheduleReportDialogContext(int tenantId, int userId);
        Task<EditSubscriptionContextDTO> GetEditSubscriptionDialogContext(int tenantId, int subscriptionId);

        /// <summary>
        /// Takes the clock as an IDateTimeProvider instead of reading system time, so the due check
        /// can be driven by a supplied time.
        /// </summary>
        bool ShouldSendSubscriptionNow(SubscriptionInfo subscription, IDateTimeProvider dateTimeProvider);
        Task MarkSubscriptionSent(int subscriptionId, DateTime lastTimeSent);
        /// <summary>
        /// Records the error text together with the attempt time.
        /// </summary>
        Task MarkSubscriptionDeliveryFailed(int subscriptionId, DateTime lastTimeSent, string errorText);

        Task<int> ScheduleReport(ScheduleReportDTO scheduleParams, IPointSecurityContext securityContext);
        Task UpdateSubscription(SubscriptionInfoDTO subscriptionInfo, IPointSecurityContext securityContext);

        Task DeleteScheduledReport(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequest, IPointSecurityContext securityContext);
        Task PauseScheduledReport(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequest, IPointSecurityContext securityContext);
        Task StartScheduledReport(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequest, IPointSecurityContext securityContext);

        string GetReportName(string reportNameTemplate);
        Task GenerateAndSendReports(SubscriptionInfo subscription);
        Task<SubscriptionInfo> GetSubscriptionById(int subscriptionId);
    }
}
