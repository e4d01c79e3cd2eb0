/*
 * Runs a scheduled job that moves each pending or future permissions review through a fixed series
 * of email steps. Each step is tied to a work-day offset from the review's request date or due
 * date. Execute blocks on internalExecute. That method first sends completion summaries for
 * reviews that are already complete. Then, for each review whose tenant passes the governance
 * check, it runs the admin notice, task creation with start mails, an optional owner reminder and
 * the completion mail, and records the step reached after each one. After the loop, even if it
 * throws, the next review schedule is ensured for every tenant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.PermissionsReview;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin;
using static MivaVex.SecurityManager.Business.FeatureUsage.AnalyticsMonitor;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations;
using MivaVex.SecurityManager.Business.Tasks.Targeting;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    /// <summary>
    /// Stateless between runs: all progress lives in each review's stored EmailStep and status,
    /// which later runs read back to skip steps already done.
    /// </summary>
    public class PermissionsReviewNotifierJob : IJob
    {
        private readonly ITenantRepository _tenantRepository;
        private readonly ITaskService _taskService;
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly IPointRolesService _pointRolesService;
        private readonly ITaskSiteTargetService _siteTargetService;
        /// <summary>
        /// Used only by ensureNextPermissionReviewExists to keep a review scheduled for each
        /// tenant.
        /// </summary>
        private readonly PermissionsReviewTaskManager _taskManager;
        private readonly ISiteOwnerPermissionsReviewReminderService _siteOwnerPermissionsReviewReminderService;
        private readonly ISiteOwnerPermissionsReviewTemplateService _siteOwnerPermissionsReviewTemplateService;
        private readonly ISitesRepository _sitesRepository;
        private readonly IGovernanceService _governanceService;
        private readonly IPermissionsReviewPolicyService _permissionsReviewPolicyService;
        private readonly IPermissionsReviewPolicyRepository _permissionsReviewPolicyRepository;

        public PermissionsReviewNotifierJob(ITenantRepository tenantRepository, ITaskService taskService,
                                            ITaskSiteTargetService siteTargetService,
                                            IEmailSenderFactory emailSenderFactory,
                                            IPointRolesService pointRolesService,
                                            ITaskManagerFactory taskManagerFactory,
                                            ISiteOwnerPermissionsReviewReminderService siteOwnerPermissionsReviewReminderService,
                                            ISitesRepository sitesRepository,
                                            ISiteOwnerPermissionsReviewTemplateService siteOwnerPermissionsReviewTemplateService,
                                            IGovernanceService governanceService,
                                            IPermissionsReviewPolicyService permissionsReviewPolicyService,
                                            IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository)
        {
            this._tenantRepository = tenantRepository;
            this._taskService = taskService;
            this._emailSenderFactory = emailSenderFactory;
            this._pointRolesService = pointRolesService;
            this._siteOwnerPermissionsReviewReminderService = siteOwnerPermissionsReviewReminderService;
            this._siteTargetService = siteTargetService;
            // The `as` cast yields null if the factory returns a manager of another type for
            // AccessReview.
            this._taskManager = taskManagerFactory.GetTaskManager(TaskCategoryEnum.AccessReview) as PermissionsReviewTaskManager;
            this._sitesRepository = sitesRepository;
            this._siteOwnerPermissionsReviewTemplateService = siteOwnerPermissionsReviewTemplateService;
            this._governanceService = governanceService;
            this._permissionsReviewPolicyService = permissionsReviewPolicyService;
            this._permissionsReviewPolicyRepository = permissionsReviewPolicyRepository;
        }

        /// <summary>
        /// True when the date moved by value work days, as counted by DateTimeUtils.AddWorkDays,
        /// falls on today's local date. For example, value -2 matches two work days before the
        /// date, and value 1 matches the work day after it. The match is on exact date equality, so
        /// a step whose day has passed no longer matches on later runs.
        /// </summary>
        private static bool shouldStepRunToday(DateTime dueDate, int value)
        {          
            return DateTimeUtils.IsSameDate(DateTimeUtils.AddWorkDays(dueDate, value), DateTime.Today);
        }

        private async Task internalExecute()
        {
            var licenseData = LicenseManager.GetLicenseData();
            // Editions other than ENTERPRISE, BUSINESS and STANDARD return before anything is
            // sent, and the schedule in the finally block below is not ensured for them either.
            if (licenseData.EditionEnum != LEE.ENTERPRISE && licenseData.EditionEnum != LEE.BUSINESS && licenseData.EditionEnum != LEE.STANDARD)
            {
                return;
            }

            // Summaries for already-completed reviews are sent before the pending list is fetched
            // and before the try, so they do not depend on any pending review existing.
            await this.sendPendingSummaryEmailsForCompletedReviews();
            var pendingReviews = (await this._taskService.GetAllPendingOrFuturePermissionReviews()).ToList();
            try
            {
                // Returning here is inside the try, so ensureNextPermissionReviewExists still runs
                // when there is nothing pending.
                if (!pendingReviews.Any())
                {
                    return;
                }

                foreach (var pendingReview in pendingReviews)
                {
                    // A tenant with an invalid governance configuration has its review skipped for
                    // this run, with no step advanced, so it is checked again on the next run.
                    var governanceValidationResult = await _governanceService.CheckPermissionsReviewConfiguration(pendingReview.TenantId);
                    if (!governanceValidationResult.IsConfigurationValid)
                    {
                        continue;
                    }

                    PermissionsReviewOptionsDTO permissionsReviewOptions = await _permissionsReviewPolicyRepository.GetPermissionsReviewOptions(pendingReview.TenantId);
                    bool sendReminderBeforeDueDate = permissionsReviewOptions.ShouldSendReminder;
                    // The same ReminderDaysBeforeDueDate setting is used both for the admin notice
                    // before the request date and for the owner reminder before the due date.
                    int reminderPeriod = permissionsReviewOptions.ReminderDaysBeforeDueDate;

                    var emailSender = this._emailSenderFactory.CreateDatabaseEmailSender(pendingReview.TenantGuid);
                    // Converted to local time because shouldStepRunToday compares against
                    // DateTime.Today.
                    var requestDate = pendingReview.RequestDate.ToLocalTime();
                    var dateReviewEnd = pendingReview.DueDate.ToLocalTime();
                    // The admin notice goes out reminderPeriod work days before the request date.
                    // For example, with a period of 3 it goes out three work days before the
                    // request. Every check in this loop reads the EmailStep loaded at the start of
                    // the run, so with a period of 0 this step and the start step both run in the
                    // same pass.
                    if (pendingReview.EmailStep == 0 && shouldStepRunToday(requestDate, -reminderPeriod))
                    {
                        try
                        {
                            await this.sendReviewPointAdminNotificationEmails(pendingReview, emailSender);
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteException(ex, getAdditionalEventLogInformation(EmailStepEnum.NotifyAdmin), false);
                        }
                        finally
                        {
                            // The step is recorded in finally, so a failed send is logged and not
                            // retried on later runs.
                            await this._taskService.SetPermissionReviewEmailStep(pendingReview.Id, EmailStepEnum.NotifyAdmin);
                        }
                    }
                    // On the request date itself, tasks are created and start mails sent. This
                    // also runs when the admin notice step was missed, because any stored step
                    // below 2 qualifies.
                    if (pendingReview.EmailStep < 2 && shouldStepRunToday(requestDate, 0))
                    {
                        try
                        {
                            // Null means no policy triggers on this date or no site is assigned to
                            // the triggered policies. In that case no start mail is sent, but the
                            // review is still set to active below.
                            var createdTasks = await createPermissionReviewTasks(pendingReview);
                            if (createdTasks != null)
                            {
                                await this.sendReviewStartEmails(createdTasks, pendingReview, emailSender);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteException(ex, getAdditionalEventLogInformation(EmailStepEnum.SendTaskMail), false);
                        }
                        finally
                        {
                            // If something goes wrong we still want to move review to active and continue from there
                            await this._taskService.SetPermissionReviewStatus(pendingReview.Id, TaskStatusEnum.Active);
                            await this._taskService.SetPermissionReviewEmailStep(pendingReview.Id, EmailStepEnum.SendTaskMail);
                        }
                    }
                    // The owner reminder runs only when the tenant option enables it,
                    // reminderPeriod work days before the due date. For example, with a period of
                    // 2 it runs two work days before the due date.
                    if (sendReminderBeforeDueDate && pendingReview.EmailStep < 3 && shouldStepRunToday(dateReviewEnd, -reminderPeriod))
                    {
                        try
                        {
                            await _siteOwnerPermissionsReviewReminderService.SendAutomaticRemindersToSiteOwners(pendingReview, emailSender);
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteException(ex, getAdditionalEventLogInformation(EmailStepEnum.SiteOwnersReminder), false);
                        }
                        finally
                        {
                            await this._taskService.SetPermissionReviewEmailStep(pendingReview.Id, EmailStepEnum.SiteOwnersReminder);
                        }
                      
                    }
                    // On the work day after the due date, the completion mail is sent and the
                    // review is closed.
                    if (pendingReview.EmailStep < 4 && shouldStepRunToday(dateReviewEnd, 1))
                    {
                        try
                        {
                            await this.sendReviewCompleteEmails(pendingReview, emailSender);
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteException(ex, getAdditionalEventLogInformation(EmailStepEnum.CompletionEmail), false);
                        }
                        finally
                        {
                            await this._taskService.SetPermissionReviewEmailStep(pendingReview.Id, EmailStepEnum.CompletionEmail);
                            // The review is completed in finally, so it closes even if the
                            // completion mail fails.
                            await this._taskService.CompletePermissionReview(pendingReview.Id);
                        }
                    }
                }
            }
            finally
            {
                // Keep this last
                await this.ensureNextPermissionReviewExists();
            }
        }

        /// <summary>
        /// Builds the log text that names the failed step through its enum description.
        /// </summary>
        private string getAdditionalEventLogInformation(EmailStepEnum step)
        {
            return $"Access Review Notifier Job failed on step: {step.GetDescription()}.";
        }

        /// <summary>
        /// Sends one reminder per admin. The template data and the role members load concurrently,
        /// and every admin gets the same counts and links.
        /// </summary>
        private async Task sendReviewPointAdminNotificationEmails(PermissionsReviewDto pendingReview, IEmailSender emailSender)
        {
            var dataTask = AdminPermissionsReviewTemplateService.GenerateReminderTemplateData(pendingReview,
                this._taskService, this._pointRolesService, this._siteTargetService, _sitesRepository);

            // Asks for members of role 1, and the result is indexed by that same key below.
            var pointAdminsTask = this._pointRolesService.GetRoleMembers(new List<int>() { 1 }, pendingReview.TenantId);

            await Task.WhenAll(dataTask, pointAdminsTask);


            // Both tasks have finished after WhenAll, so reading Result does not block here.
            var data = dataTask.Result;
            // Members without an email address are skipped. If none remain, an empty batch is
            // passed to the sender.
            var relevantAdmins = pointAdminsTask.Result[1].Where(u => !string.IsNullOrEmpty(u.Email));
            var emailRequests = new List<Base.RepositoryDataTypes.Email.EmailRequestDTO>();
            foreach (var pointAdmin in relevantAdmins)
            {
                var template = new Email.Templates.PermissionsReview.Admin.AdminPermissionsReviewReminderTemplate(new Email.Templates.PermissionsReview.Admin.Models.AdminPermissionsReviewReminderTemplateData()
                {
                    AdminName = pointAdmin.DisplayName,
                    OneDrivesCount = data.OneDrivesCount,
                    RequestDate = data.RequestDate,
                    LinkToPointPath = data.LinkToPointPath,
                    SitesCount = data.SitesCount,
                    TeamsCount = data.TeamsCount,
                    GroupsCount = data.GroupsCount,
                    SiteOwnersCount = data.SiteOwnersCount,
                    LinkToPointSettingsPath = data.LinkToPointSettingsPath,
                    OrphanCount = data.OrphanCount
                });

                var messageData = new Base.DTO.Email.MessageDataDTO(pointAdmin.Email, "Microsoft 365 Access Review reminder", template, null);
                // Each request is stamped with the current UTC time at normal priority. All
                // requests go out together in one SendEmailsAsync call.
                var emailRequest = new Base.RepositoryDataTypes.Email.EmailRequestDTO(pendingReview.TenantId, messageData, DateTime.UtcNow, EmailPriorityEnum.Normal);
                emailRequests.Add(emailRequest);
            }

            await emailSender.SendEmailsAsync(emailRequests);
        }

        /// <summary>
        /// Shared by the completion step of pending reviews and by the summary pass for
        /// already-completed reviews.
        /// </summary>
        private async Task sendReviewCompleteEmails(PermissionsReviewDto pendingReview, IEmailSender emailSender)
        {
            var dataTask = AdminPermissionsReviewTemplateService.GenerateCompletedTemplateData(pendingReview, this._taskService);            

            var pointAdminsTask = this._pointRolesService.GetRoleMembers(new List<int>() { 1 }, pendingReview.TenantId);

            await Task.WhenAll(dataTask, pointAdminsTask);


            var data = dataTask.Result;
            var relevantAdmins = pointAdminsTask.Result[1].Where(u => !string.IsNullOrEmpty(u.Email));
            var emailRequests = new List<Base.RepositoryDataTypes.Email.EmailRequestDTO>();

            foreach (var pointAdmin in relevantAdmins)
            {
                var template = new Email.Templates.PermissionsReview.Admin.AdminPermissionsReviewCompletedTemplate(new Email.Templates.PermissionsReview.Admin.Models.AdminPermissionsReviewCompletedTemplateData()
                {
                    AdminName = pointAdmin.DisplayName,
                    IncompleteCount = data.IncompleteCount,
                    SitesCount = data.SitesCount,
                    GroupsCount = data.GroupsCount,
                    OneDrivesCount = data.OneDrivesCount,
                    RequestDate = data.RequestDate,
                    LinkToPointPath = data.LinkToPointPath,
                    TeamsCount = data.TeamsCount
                });

                var messageData = new Base.DTO.Email.MessageDataDTO(pointAdmin.Email, "Microsoft 365 Access Review completed", template, null);
                var emailRequest = new Base.RepositoryDataTypes.Email.EmailRequestDTO(pendingReview.TenantId, messageData, DateTime.UtcNow, EmailPriorityEnum.Normal);
                emailRequests.Add(emailRequest);
            }

            await emailSender.SendEmailsAsync(emailRequests);
            // The analytics event is sent only after SendEmailsAsync returns. If sending throws,
            // the event is skipped.
            FeatureUsage.AnalyticsMonitor.Monitor.SendCompletePermissionsReviewFeature(data);
        }

        /// <summary>
        /// Delegates to the owner template service, which receives the created tasks and the due
        /// date for the start mails.
        /// </summary>
        private async Task sendReviewStartEmails(PermissionsReviewTaskCreationResult createdTasks,
                                                 PermissionsReviewDto pendingReview, IEmailSender emailSender)
        {
            await this._siteOwnerPermissionsReviewTemplateService.SendPermissionsReviewStartedMail(pendingReview.TenantId,
                pendingReview.TenantGuid, pendingReview.DueDate, createdTasks, emailSender);
        }

        /// <summary>
        /// Runs through every tenant in the repository, not only those with pending reviews, one
        /// tenant at a time.
        /// </summary>
        private async Task ensureNextPermissionReviewExists()
        {
            var allTenants = await this._tenantRepository.GetAll();
            foreach (var tenant in allTenants)
            {
                await _taskManager.EnsurePermissionReviewSchedule(tenant.DatabaseId);
            }
        }

        private async Task<PermissionsReviewTaskCreationResult> createPermissionReviewTasks(PermissionsReviewDto pendingReview)
        {
            // Policies are matched on the request date in UTC, while the step check that calls
            // this method uses local time.
            var policiesToTriggerToday = (await _permissionsReviewPolicyService.GetPoliciesToTriggerOnDate(
                pendingReview.TenantId, pendingReview.RequestDate.ToUniversalTime())).ToList();
            if (!policiesToTriggerToday.Any())
            {
                return null;
            }
            var siteIds = (await _permissionsReviewPolicyService.GetSitesWithAssignedPolicies(pendingReview.TenantId,
                policiesToTriggerToday.Select(p => p.Id))).ToList();

            if (!siteIds.Any())
            {
                return null;
            }

            // Triggered policies are saved against the review only when at least one site is
            // assigned, so a review without sites records no policies.
            await _permissionsReviewPolicyService.SaveTriggeredPolicies(pendingReview.Id,
                policiesToTriggerToday.Select(p => p.Id));

            var creationOptions = new PermissionsReviewTaskCreationOptions(pendingReview.Id)
            {
                TenantId = pendingReview.TenantId,
                SiteIds = siteIds
            };
            // Null if the task service returns a result of another type, which the caller treats
            // the same as no tasks created.
            return await this._taskService.CreateTask(TaskCategoryEnum.AccessReview, creationOptions) as PermissionsReviewTaskCreationResult;
        }

        /// <summary>
        /// Handles reviews that are already completed but whose summary mail has not yet been sent.
        /// </summary>
        private async Task sendPendingSummaryEmailsForCompletedReviews()
        {
            var completedReviews = await _taskService.GetAllCompletedPermissionsReviewsWithoutSentSummaryEmail();
            foreach (var review in completedReviews)
            {

                // Only the work day after the due date qualifies. Reviews outside that day are
                // left untouched for this run.
                if (!shouldStepRunToday(review.DueDate.ToLocalTime(), 1))
                {
                    continue;
                }

                var emailSender = this._emailSenderFactory.CreateDatabaseEmailSender(review.TenantGuid);
                try
                {
                    await this.sendReviewCompleteEmails(review, emailSender);
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, getAdditionalEventLogInformation(EmailStepEnum.CompletionEmail), false);
                }
                finally
                {
                    // The step is recorded even when sending fails. CompletePermissionReview is
                    // not called here because these reviews are already complete.
                    await this._taskService.SetPermissionReviewEmailStep(review.Id, EmailStepEnum.CompletionEmail);
                }
            }
        }

        /// <summary>
        /// Synchronous entry point for IJob. It blocks the calling thread until the whole async run
        /// finishes and rethrows any exception that escapes it.
        /// </summary>
        public void Execute()
        {
            this.internalExecute().GetAwaiter().GetResult();
        }
    }
}
