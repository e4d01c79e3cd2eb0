/*
 * Creates inactive-content review tasks and sends site owners new-task, reminder and last-reminder
 * emails, for each tenant whose inactive-content task manager is enabled. For every such tenant,
 * internalExecute first reads the reminder, threshold and due-date options and the tenant's
 * automation and email settings. It then creates tasks through createInactiveContentTasks and
 * queues an email for each new review that has an assignee email. Next it fetches pending tasks
 * through the task service and queues reminders that fall due today. It also passes past-due tasks
 * to DelegateIcSiteTaskToAdminAndSetOverdue. All of a tenant's emails are collected into one list
 * and sent as a single batch at the end.
 */
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner.Models;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Tasks.Targeting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class InactiveContentSiteOwnerJob : IJob
    {
        private readonly ITaskService _taskService;
        private readonly ITenantService _tenantService;
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly ITaskManager _lifeCycleTasksManager;
        private readonly ITaskSiteTargetService _taskSiteTargetService;
        private readonly ISettingsService _settingsService;
        private readonly IGlobalOptionsService _globalOptionsService;

        public InactiveContentSiteOwnerJob(ITaskService taskService, 
                                           ITenantService tenantService,
                                           ITaskManagerFactory taskManagerFactory,
                                           IEmailSenderFactory emailSenderFactory,
                                           ITaskSiteTargetService taskSiteTargetService,
                                           ISettingsService settingsService,
                                           IGlobalOptionsService globalOptionsService)
        {
            _taskService = taskService;
            _tenantService = tenantService;
            _lifeCycleTasksManager = taskManagerFactory.GetTaskManager(TaskCategoryEnum.InactiveContent);
            _emailSenderFactory = emailSenderFactory;
            _taskSiteTargetService = taskSiteTargetService;
            _settingsService = settingsService;
            _globalOptionsService = globalOptionsService;
        }

        private async Task internalExecute()
        {
            var tenants = await _tenantService.GetAllBaseInfo();

            foreach (var tenant in tenants)
            {
                // A disabled tenant gets no new tasks, no emails and no overdue handling.
                if (!_lifeCycleTasksManager.IsEnabled(tenant.DatabaseId)) continue;

                // These option reads take no tenant id, so every tenant gets the same values. They
                // are re-read on each iteration.
                var remindOwnersPeriod = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDueDateReminderPeriod);
                var inactiveContentThreshold = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays);
                var dueDatePeriod = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDueDatePeriod);
                
                var automationOptions = await _taskService.GetInactiveContentAutomationOptions(tenant.DatabaseId);

                var shouldSendReminder = automationOptions.ShouldSendReminderBeforeDueDate;
                // The stored integer is cast straight to the enum with no range check here.
                var supportedActions = (InactiveContentActionsEnum)automationOptions.SupportedActions;

                var cachedSettings = await _settingsService.GetCachedSettings(tenant.DatabaseId);

                // Built once per tenant and shared by every email queued for that tenant.
                var customizationOptions = new SiteOwnerInactiveContentEmailCustomizationOptions
                {
                    CustomMessage = cachedSettings.InactiveContentSettings.EmailSettings.CustomMessage,
                    LogoUrl = cachedSettings.EmailSettings.LogoUrl
                };

                var customSubject = cachedSettings.InactiveContentSettings.EmailSettings?.CustomSubject;
                
                var emailSender = _emailSenderFactory.CreateDatabaseEmailSender(tenant.TenantId);
                var emailRequests = new List<EmailRequestDTO>();
                
                // A null result means no new-task emails for this tenant, but pending tasks below
                // are still processed.
                var newlyCreatedTasks = await createInactiveContentTasks(tenant.DatabaseId);
                if (newlyCreatedTasks != null)
                {
                    // Reviews from all newly created tasks are flattened into one sequence, and
                    // reviews with no assignee email are dropped.
                    var inactiveContentReviews = newlyCreatedTasks.InactiveContentReviewsByTask.Values.SelectMany(t => t).Where(ctl => !string.IsNullOrEmpty(ctl.AssignedToUserEmail));

                    foreach (var task in inactiveContentReviews)
                    {
                        // Each review is wrapped separately, so one failing template is logged
                        // with its step and SiteReviewId while the rest still get emails.
                        try
                        {
                            // GetValueOrDefault turns a missing FirstInstallationDate into
                            // DateTime.MinValue.
                            var templateData = SiteOwnerInactiveContentService.GetSiteOwnerInactiveContentTemplateData(
                                task, inactiveContentThreshold, supportedActions, dueDatePeriod,
                                InactiveContentEmailTemplateTypeEnum.NewTaskCreatedTemplate, tenant.FirstInstallationDate.GetValueOrDefault(),
                                customizationOptions, customSubject);

                            emailRequests.Add(SiteOwnerInactiveContentService.GetEmailRequest(task.TenantId, templateData));
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteException(ex, getAdditionalEventLogInformation(EmailStepEnum.NewTask, task.SiteReviewId));
                        }
                    }
                }

                var pendingTasks = await _taskService.DelegateToAdminAndGetPendingInactiveContentTasks(tenant.DatabaseId);
                var tasksDetails = await _taskService.GetInactiveContentTaskDetails(pendingTasks.Select(t => t.TaskId));
                // Only tasks with an assignee email are kept. Tasks without one therefore get
                // neither reminders nor the overdue step further down.
                var inactiveContentTasks = tasksDetails.Where(t => !string.IsNullOrEmpty(t.AssignedToUserEmail));

                foreach (var task in inactiveContentTasks)
                {
                    // The first reminder goes out only when today equals the due date moved back
                    // remindOwnersPeriod work days by AddWorkDays. For example, with a period of 2
                    // it fires only on the day AddWorkDays(DueDate, -2) returns. It is also gated
                    // by the tenant's ShouldSendReminderBeforeDueDate flag.
                    if (shouldSendReminder
                        && shouldRunToday(DateTimeUtils.AddWorkDays(task.DueDate, -remindOwnersPeriod)))
                    {
                        try
                        {
                            var templateData = SiteOwnerInactiveContentService.GetSiteOwnerInactiveContentTemplateData(
                                task, inactiveContentThreshold, supportedActions, dueDatePeriod,
                                InactiveContentEmailTemplateTypeEnum.FirstReminderTemplate, tenant.FirstInstallationDate.GetValueOrDefault(),
                                customizationOptions, customSubject);

                            emailRequests.Add(SiteOwnerInactiveContentService.GetEmailRequest(task.TenantId, templateData));
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteException(ex, getAdditionalEventLogInformation(EmailStepEnum.Reminder, task.SiteReviewId));
                        }
                    }

                    // The last reminder does not check shouldSendReminder, so it is sent on the
                    // due date even when early reminders are turned off.
                    if (shouldRunToday(task.DueDate))
                    {
                        try
                        {
                            var templateData = SiteOwnerInactiveContentService.GetSiteOwnerInactiveContentTemplateData(
                                task, inactiveContentThreshold, supportedActions, dueDatePeriod,
                                InactiveContentEmailTemplateTypeEnum.LastReminderTemplate, tenant.FirstInstallationDate.GetValueOrDefault(),
                                customizationOptions, customSubject);

                            emailRequests.Add(SiteOwnerInactiveContentService.GetEmailRequest(task.TenantId, templateData));
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteException(ex, getAdditionalEventLogInformation(EmailStepEnum.LastReminder, task.SiteReviewId));
                        }
                    }

                    // The comparison is strict. A task due today gets its last reminder in this
                    // run and is handled as overdue only from the next day's run.
                    if (task.DueDate < DateTime.Today)
                    {
                        await _taskService.DelegateIcSiteTaskToAdminAndSetOverdue(task.SiteReviewId);
                    }
                }

                // A send failure is logged and later tenants are still processed in that run.
                try
                {
                    await emailSender.SendEmailsAsync(emailRequests);
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, $"Inactive Content Site Owner Job failed to send emails for tenant DatabaseId: {tenant.DatabaseId}.");
                }
            }
        }

        public void Execute()
        {
            internalExecute().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reads the due-date period again and sets the due date that many work days after the
        /// current UTC time. A null target list returns null before any task is created. The `as`
        /// cast also yields null if the service returns a different result type, and the caller
        /// treats that the same as no new tasks.
        /// </summary>
        private async Task<InactiveContentTaskCreationResult> createInactiveContentTasks(int tenantId)
        {
            var inactiveContentDueDatePeriod = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDueDatePeriod);
            var targetedInactiveContentSites = await _taskSiteTargetService.GetSiteIdsForInactiveCategory(tenantId, false);

            if (targetedInactiveContentSites == null)
            {
                return null;
            }

            var taskCreationOptions = new InactiveContentTaskCreationOptions(
                tenantId,
                DateTime.UtcNow, 
                DateTimeUtils.AddWorkDays(DateTime.UtcNow, inactiveContentDueDatePeriod),
                targetedInactiveContentSites
            );

            var result = await _taskService.CreateTask(TaskCategoryEnum.InactiveContent, taskCreationOptions);
            return result as InactiveContentTaskCreationResult;
        }

        /// <summary>
        /// Both reminder checks need an exact date match with today, so a reminder date on which
        /// the job does not run is never caught up later.
        /// </summary>
        private bool shouldRunToday(DateTime date)
        {
            return DateTime.Today.IsSameDate(date);
        }

        /// <summary>
        /// Used for per-email failures; the step description and SiteReviewId identify which
        /// review's email could not be built.
        /// </summary>
        private string getAdditionalEventLogInformation(EmailStepEnum step, int siteReviewId)
        {
            return $"Inactive Content Site Owner Job failed on step: {step.GetDescription()}, for SiteReviewId: {siteReviewId}.";
        }
    }
}
