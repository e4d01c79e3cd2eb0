/*
 * Declares the data-access contract for report subscriptions and scheduled reports: reads by
 * tenant, owner or id, create, update, delete, enabling and disabling, and recording of run
 * results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.ReportScheduling;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    public interface ISubscriptionsRepository
    {
        Task<List<SubscriptionInfo>> GetAllSubscriptionsForTenant(int tenantId);
        Task<List<SubscriptionInfo>> GetSubscriptionsByOwnerId(int tenantId, int ownerId);
        Task<SubscriptionInfo> GetSubscriptionById(int subscriptionId);
        Task<ScheduledReportInfo> GetScheduledReportById(int scheduledReportId);
        Task DeleteSubscriptionById(int subscriptionId);
        Task DeleteScheduledReportById(int scheduledReportId);
        /// <summary>
        /// lastRunFailReason defaults to null, so callers may omit it, for example when
        /// lastRunFailed is false.
        /// </summary>
        Task SetSubscriptionStatus(int subscriptionId, DateTime lastRunOn, bool lastRunFailed, string lastRunFailReason = null);
        /// <summary>
        /// CreateSubscription returns an int, while UpdateSubscription takes the int id and the
        /// whole SubscriptionInfo as separate arguments.
        /// </summary>
        Task<int> CreateSubscription(SubscriptionInfo subscription);
        Task UpdateSubscription(int subscriptionId, SubscriptionInfo subscription);
        Task ScheduleReport(ScheduleReportDTO report, int scheduleID);
        Task SetSubscriptionEnabled(int subscriptionId, bool isEnabled);
    }
}
