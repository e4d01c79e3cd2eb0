/*
 * Sends scheduled report subscriptions that are due. Execute blocks on the async body, which
 * returns at once unless scheduled reports are allowed to run. Otherwise it walks every tenant's
 * subscriptions and sends each one that ShouldSendSubscriptionNow approves. Context must be set
 * before Execute, because its DateTimeProvider both decides the timing and stamps failures.
 */
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Business.Activation;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class ScheduledReportsJob : IExtendedJob
    {
        private readonly IScheduledReportsService _scheduledReportsService;
        private readonly ITenantRepository _tenantRepository;

        public ScheduledReportsJob(
            ITenantRepository tenantRepository,
            IScheduledReportsService scheduledReportsService)
        {
            _tenantRepository = tenantRepository;
            _scheduledReportsService = scheduledReportsService;
        }
        
        public IJobExecutionContext Context { get; set; }

        private async Task internalExecute()
        {
            if (!_scheduledReportsService.AreScheduledReportsAllowedToRun(Activation.L.E))
            {
                return;
            }
            
            var tenants = await _tenantRepository.GetAll();

            foreach (var tenant in tenants)
            {
                // Errors while loading tenants or subscriptions happen outside the
                // per-subscription try, so they end the whole run.
                var subscriptions = await _scheduledReportsService.GetAllSubscriptionsForTenant(tenant.DatabaseId);

                foreach (var subscription in subscriptions)
                {
                    // Each subscription has its own try, so a failed send is logged and marked as
                    // failed while the remaining subscriptions are still processed.
                    try
                    {
                        var shouldSend = _scheduledReportsService.ShouldSendSubscriptionNow(subscription, Context.DateTimeProvider);
                        
                        if (!shouldSend)
                        {
                            continue;
                        }
                        
                        await _scheduledReportsService.GenerateAndSendReports(subscription);

                    }
                    catch (Exception e)
                    {
                        LogManager.WriteException(e);
                        string message = e.Message;
    
                        // Only one inner level is appended: "Send failed." with an inner "Timeout"
                        // becomes "Send failed. Inner exception: Timeout", and the trailing dot is
                        // trimmed first so it does not appear twice.
                        if (e.InnerException != null)
                        {
                            message = message.TrimEnd('.');
                            message += ". Inner exception: " + e.InnerException.Message;
                        }

                        await _scheduledReportsService.MarkSubscriptionDeliveryFailed(subscription.ID, Context.DateTimeProvider.Now, message);
                    }
                }
            }
        }

        public void Execute()
        {
            internalExecute().GetAwaiter().GetResult();
        }
    }
}
