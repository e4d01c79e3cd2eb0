/*
 * Emails a weekly lifecycle-management summary to each tenant's administrators and reports
 * inactive-content statistics to analytics. Execute blocks on internalExecute, which does nothing
 * on the free edition. Otherwise it walks every tenant. Each tenant's full inactive-content
 * history feeds an all-time calculator. Only tenants whose inactive-content task manager is
 * enabled also get emails, built from the last seven days of records and sent to members of role
 * 1. A tenant's weekly sites join the weekly calculator only after its batch is sent without an
 * exception, and both calculators are reported once after the loop.
 */
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.Admin;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.Admin.Models;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.FeatureUsage.Helpers;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class InactiveContentAdminSummaryJob : IJob
    {
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly IPointRolesService _pointRolesService;
        private readonly ITaskService _taskService;
        private readonly ITenantService _tenantService;
        private readonly ITaskManager _lifeCycleTasksManager;
        private readonly IAnalyticsMonitor _analyticsMonitor;

        public InactiveContentAdminSummaryJob(IEmailSenderFactory emailSenderFactory,
                                              IPointRolesService pointRolesService,
                                              ITaskService taskService,
                                              ITenantService tenantService,
                                              ITaskManagerFactory taskManagerFactory,
                                              IAnalyticsMonitor analyticsMonitor)
        {
            _emailSenderFactory = emailSenderFactory;
            _pointRolesService = pointRolesService;
            _taskService = taskService;
            _tenantService = tenantService;
            // The manager is resolved once for the InactiveContent category and is then asked per
            // tenant whether that tenant has it enabled.
            _lifeCycleTasksManager = taskManagerFactory.GetTaskManager(TaskCategoryEnum.InactiveContent);
            _analyticsMonitor = analyticsMonitor;
        }

        public void Execute()
        {
            // IJob.Execute is synchronous, so the async work is blocked on;
            // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it in
            // an AggregateException.
            internalExecute().GetAwaiter().GetResult();
        }

        private async Task internalExecute()
        {
            // On the free edition the method returns before any tenant is read, so no email is
            // sent and neither statistic is reported.
            var isFreeEdition = LicenseManager.GetLicenseData().EditionEnum == LEE.Free;
            if (isFreeEdition)
            {
                return;
            }

            var allTenants = await _tenantService.GetAllBaseInfo();

            // Both calculators accumulate across all tenants of this run and are reported together
            // at the end.
            var weeklyInactiveContentSummaryCalc = new InactiveContentSummaryCalculator();
            var allTimeInactiveContentSummaryCalc = new InactiveContentSummaryCalculator();

            foreach (var tenant in allTenants)
            {
                // Grouping by DatabaseId and RequestDate collapses repeated rows for the same
                // pair; for example, three rows sharing both values become one group, and only its
                // first row is counted below.
                var allSites = (await _taskService.GetInactiveContentGovernanceInfos(tenant.DatabaseId, null, null))
                                                  .GroupBy(r => new { r.DatabaseId, r.RequestDate });

                // This runs before the enabled check, so tenants with the feature disabled still
                // count toward the all-time statistics.
                allTimeInactiveContentSummaryCalc.AddSites(allSites.Select(a => a.First()));

                if (!_lifeCycleTasksManager.IsEnabled(tenant.DatabaseId)) continue;

                var emailSender = _emailSenderFactory.CreateDatabaseEmailSender(tenant.TenantId);
                var emailRequests = new List<EmailRequestDTO>();
                
                // The window is the seven days ending at the current UTC time and is recomputed
                // per tenant. For example, dateTo at noon on a Monday gives dateFrom at noon on
                // the previous Monday.
                var dateTo = DateTime.UtcNow;
                var dateFrom = dateTo.AddDays(-7);

                // The result is read back below by the same role id 1.
                var users = await _pointRolesService.GetRoleMembers(new List<int> { 1 }, tenant.DatabaseId);

                var lastWeekSites = (await _taskService.GetInactiveContentGovernanceInfos(tenant.DatabaseId, dateFrom, dateTo))
                                                       .GroupBy(r => new { r.DatabaseId, r.RequestDate })
                                                       .Select(x => x.First())
                                                       .ToList();

                var inactiveSitesCount = lastWeekSites.Count;
                // The attention count is built from the unfiltered history in allSites, not the
                // seven-day list. Each admin of the tenant sees the same weekly inactive count and
                // the same attention count.
                var requiresAttentionCount = new LifecycleManagementRequiresAttentionResult(allSites).Count;

                // Members without an email address are skipped. The try sits inside the loop, so a
                // failure building one admin's template is logged and the remaining admins still
                // get theirs.
                foreach (var user in users[1].Where(u => !string.IsNullOrEmpty(u.Email)))
                {
                    try
                    {
                        var adminInactiveContentTemplate = new AdminInactiveContentWeeklyTemplate(
                            new AdminInactiveContentWeeklyTemplateData
                            {
                                TenantId = tenant.DatabaseId,
                                TenantGuid = tenant.TenantId,
                                AdminEmail = user.Email,
                                AdminName = user.DisplayName,
                                DatePeriodFrom = dateFrom,
                                DatePeriodTo = dateTo,
                                InactiveCount = inactiveSitesCount,
                                RequiresAttentionCount = requiresAttentionCount
                            });
                        
                        var msg = new MessageDataDTO(user.Email, "Lifecycle Management - Weekly Summary", adminInactiveContentTemplate);
                        var requestDTO = new EmailRequestDTO(tenant.DatabaseId, msg, DateTime.UtcNow, EmailPriorityEnum.Normal);
                        emailRequests.Add(requestDTO);
                    }
                    catch(Exception ex)
                    {
                        LogManager.WriteException(ex, "Inactive content admin summary job failed to generate mail.");
                    }
                }

                try
                {
                    // All of the tenant's requests go out in one call. If it throws, the failure
                    // is logged, this tenant's weekly sites are left out of the weekly statistics,
                    // and the loop moves on to the next tenant.
                    await emailSender.SendEmailsAsync(emailRequests.ToList());
                    weeklyInactiveContentSummaryCalc.AddSites(lastWeekSites);
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, "Inactive content admin summary job failed to send mails.");
                }
            }

            // Reported once per run, after every tenant has been processed.
            _analyticsMonitor.ReportWeeklyLifecycleManagementStats(weeklyInactiveContentSummaryCalc);
            _analyticsMonitor.ReportAllTimeLifecycleManagementStats(allTimeInactiveContentSummaryCalc);
        }
    }
}
