/*
 * Exposes the governance operations for permissions reviews and inactive content reviews, each
 * scoped to one tenant. Reads map repository entries into DTOs and add reminder settings from the
 * tenant's permissions review policy. Creating a review goes through three steps: the category's
 * task manager builds the tasks, the database email sender mails the assigned site owners, and for
 * permissions reviews the repository records the email step. Manual reminders are limited to one
 * per UTC day and report their outcome through a progress notifier. Configuration checks read
 * tenant settings to report whether email and collaborators are set up.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.PermissionsReview;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner.Models;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Notifier.DTO;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class GovernanceService : IGovernanceService
    {
        /// <summary>
        /// Every dependency comes in through the constructor and none is reassigned afterwards.
        /// </summary>
        private readonly ITaskRepository _taskRepository;
        private readonly IMapper _mapper;
        private readonly ITaskManagerFactory _taskManagerFactory;
        private readonly ISiteOwnerPermissionsReviewReminderService _siteOwnerPermissionsReviewReminderService;
        private readonly ISiteOwnerPermissionsReviewTemplateService _siteOwnerPermissionsReviewTemplateService;
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly ISettingsService _settingsService;
        private readonly ITenantService _tenantService;
        private readonly IPermissionsReviewPolicyRepository _permissionsReviewPolicyRepository;
        private readonly IGlobalOptionsService _globalOptionsService;

        public GovernanceService(ITaskRepository taskRepository,
            ITaskManagerFactory taskManagerFactory,
            IMapper mapper,
            ISiteOwnerPermissionsReviewReminderService siteOwnerPermissionsReviewReminderService,
            IEmailSenderFactory emailSenderFactory,
            ISiteOwnerPermissionsReviewTemplateService siteOwnerPermissionsReviewTemplateService,
            ISettingsService settingsService,
            ITenantService tenantService,
            IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository,
            IGlobalOptionsService globalOptionsService)
        {
            _taskRepository = taskRepository;
            _taskManagerFactory = taskManagerFactory;
            _mapper = mapper;
            _siteOwnerPermissionsReviewReminderService = siteOwnerPermissionsReviewReminderService;
            _emailSenderFactory = emailSenderFactory;
            _siteOwnerPermissionsReviewTemplateService = siteOwnerPermissionsReviewTemplateService;
            _settingsService = settingsService;
            _permissionsReviewPolicyRepository = permissionsReviewPolicyRepository;
            _globalOptionsService = globalOptionsService;
            _tenantService = tenantService;
        }

        /// <summary>
        /// Returns every permissions review for the tenant except future ones, newest request
        /// first, with reminder details taken from the tenant's policy.
        /// </summary>
        public async Task<List<GovernancePermissionsReviewDTO>> GetAllPermissionReviews(int tenantId)
        {
            // The policy is read once and shared by the AfterMap callback for every entry. A null
            // policy means reminders are disabled and a five-work-day default is used.
            var prOptions = await _permissionsReviewPolicyRepository.GetPermissionsReviewOptions(tenantId);

            return (await _taskRepository.GetAllPermissionsReviewsExceptFuture(tenantId))
                .Select(x => _mapper.Map<PermissionsReviewEntry, GovernancePermissionsReviewDTO>(x, opt => opt.AfterMap((src, dest) =>
                {
                    if (dest != null && src != null)
                    {
                        dest.IsAutomaticReminderEnabled = prOptions?.ShouldSendReminder ?? false;
                        // Unary minus binds tighter than ??, so a null policy or a null setting
                        // yields -5. A setting of 3 gives AddWorkDays(-3), which is three work
                        // days before the due date as AddWorkDays counts them.
                        dest.AutomaticReminderMailDate = src.DueDate.AddWorkDays(-prOptions?.ReminderDaysBeforeDueDate ?? -5);
                    }
                })))
                .OrderByDescending(x => x.RequestedDate)
                .ToList();
        }

        /// <summary>
        /// Maps the latest scheduled review and applies the same reminder enrichment used by
        /// GetAllPermissionReviews.
        /// </summary>
        public async Task<GovernanceActiveScheduledPermissionsReviewDTO> GetLatestScheduledPermissionReview(int tenantId)
        {
            var prOptions = await _permissionsReviewPolicyRepository.GetPermissionsReviewOptions(tenantId);

            return _mapper.Map<ExtendedPermissionsReviewEntry, GovernanceActiveScheduledPermissionsReviewDTO>(await _taskRepository
                    .GetLatestScheduledPermissionReview(tenantId), opt => opt.AfterMap((src, dest) =>
                    {
                        // The repository result can be null. The guard skips enrichment in that
                        // case, and the mapped result is then returned as it stands.
                        if (dest != null && src != null)
                        {
                            dest.IsAutomaticReminderEnabled = prOptions?.ShouldSendReminder ?? false;
                            dest.AutomaticReminderMailDate = src.DueDate.AddWorkDays(-prOptions?.ReminderDaysBeforeDueDate ?? -5);
                        }
                    }));
        }

        /// <summary>
        /// Synchronous method that starts both lookups at once. Each Result access blocks until its
        /// task completes, and a faulted task surfaces as an AggregateException.
        /// </summary>
        public GovernanceOverviewDTO GetGovernanceOverview(int tenantId)
        {
            var activePrTask = GetLatestScheduledPermissionReview(tenantId);
            var prTask = GetAllPermissionReviews(tenantId);

            // The task returned here is discarded. The actual waiting happens at the Result reads
            // below.
            Task.WhenAll(activePrTask, prTask);

            // Enabled flags are keyed by the integer value of each task category, and only
            // PermissionsReview and InactiveContent are included.
            return new GovernanceOverviewDTO
            {
                IsTaskCategoryEnabled = new Dictionary<int, bool>
                {
                    {
                        (int)TaskCategoryEnum.PermissionsReview,
                        _taskManagerFactory.GetTaskManager(TaskCategoryEnum.PermissionsReview).IsEnabled(tenantId)
                    },
                    {
                        (int)TaskCategoryEnum.InactiveContent,
                        _taskManagerFactory.GetTaskManager(TaskCategoryEnum.InactiveContent).IsEnabled(tenantId)
                    }
                },
                ActivePermissionReview = activePrTask.Result,
                CompletedPermissionsReviews = prTask.Result.Where(pr => pr.Status == TaskStatusEnum.Completed),
                ActiveManuallyRequestedPermissionsReviews = prTask.Result.Where(pr =>
                    pr.IsManual == true && pr.Status == TaskStatusEnum.Active)
            };
        }

        /// <summary>
        /// Sends one manual reminder for a review, reporting start and finish to the notifier. The
        /// entity passed to OnJobFinished carries any error message.
        /// </summary>
        public async Task SendManualRemindersToSiteOwners(SiteOwnerManualReminderDTO siteOwnerManualReminder,
            IProgressNotifier progressNotifier)
        {
            var entity = new EntityDTO(siteOwnerManualReminder.PrincipalId, siteOwnerManualReminder.SentByDisplayName,
                (int)EntityTypeEnum.User);

            // Despite its name, this flag is set only on failure paths. When true it makes the
            // final state Failed, and otherwise the job is reported Completed.
            var isSent = false;
            progressNotifier.OnJobStarted(siteOwnerManualReminder);

            // A single timestamp serves both the once-per-day check and the send call, so both see
            // the same UTC date.
            var utcNow = DateTime.UtcNow;

            var permissionsReview =
                await getPermissionsReviewDetails(siteOwnerManualReminder.TenantId,
                    siteOwnerManualReminder.PermissionsReviewId);

            // The send is allowed unless the stored send date matches today's UTC date. A null
            // review or a null send date compares unequal, so both proceed to the send.
            if (permissionsReview?.ManualReminderSentDateTimeUtc?.Date != utcNow.Date)
            {
                try
                {
                    await _siteOwnerPermissionsReviewReminderService.SendManualRemindersToSiteOwners(
                        permissionsReview,
                        siteOwnerManualReminder.PrincipalId, utcNow);
                }
                catch (Exception e)
                {
                    // A send exception does not propagate. It is turned into an error status and
                    // message on the entity, and the job finishes as Failed.
                    isSent = true;
                    entity.LoadingStepStatus = LoadingStepStatusEnum.Error;
                    entity.ErrorMessage = e.Message;
                }
            }
            else
            {
                // A second request on the same UTC day is rejected without calling the reminder
                // service.
                isSent = true;
                entity.LoadingStepStatus = LoadingStepStatusEnum.Error;

                entity.ErrorMessage = "Mail reminder has already been sent today.";
            }

            progressNotifier.OnJobFinished(entity,
                isSent ? ProgressActionStateEnum.Failed : ProgressActionStateEnum.Completed);
        }

        /// <summary>
        /// Creates a manual permissions review record, creates its tasks for the requested sites,
        /// mails the site owners, and returns the new review id.
        /// </summary>
        public async Task<int> CreateManualPermissionsReview(CreateManualPermissionsReviewDTO options)
        {
            // The as-cast relies on the factory returning a PermissionsReviewTaskManager for this
            // category, since GetDueDateFromRequestDate and the creation options are specific to
            // it.
            var taskManager =
                _taskManagerFactory.GetTaskManager(TaskCategoryEnum.PermissionsReview) as
                    PermissionsReviewTaskManager;

            // The same timestamp is stored as the request date and used to derive the due date, so
            // the two stay consistent.
            var manualReviewRequestDateUtcNow = DateTime.Now;

            var manualReviewDueDate = taskManager.GetDueDateFromRequestDate(manualReviewRequestDateUtcNow,
                options.TenantId);


            // The review is stored as manual and Active. It must exist before task creation,
            // because its id is passed into the creation options.
            var permissionsReviewId =
                await _taskRepository.CreatePermissionReview(options.TenantId, manualReviewRequestDateUtcNow,
                    manualReviewDueDate, true, TaskStatusEnum.Active, EmailStepEnum.NotifyForRemediationMailSent);


            var createdTasks = await taskManager.CreateTask(
                        new PermissionsReviewTaskCreationOptions(permissionsReviewId)
                        {
                            TenantId = options.TenantId,
                            SiteIds = options.SiteIds
                        })
                    as PermissionsReviewTaskCreationResult;

            // Guid.Parse throws FormatException if TenantGuid is not a valid GUID. At that point
            // the review and its tasks have already been created.
            var tenantGuid = Guid.Parse(options.TenantGuid);

            var emailSender =
                _emailSenderFactory.CreateDatabaseEmailSender(tenantGuid);

            // The started mail is built from the creation result, so it covers the tasks that were
            // actually created.
            await _siteOwnerPermissionsReviewTemplateService.SendPermissionsReviewStartedMail(
                options.TenantId, tenantGuid, manualReviewDueDate,
                createdTasks, emailSender);

            // Records the email step once the mail call has returned, which is the same step the
            // review was created with.
            await _taskRepository.SetPermissionReviewEmailStep(permissionsReviewId,
                EmailStepEnum.NotifyForRemediationMailSent);

            return permissionsReviewId;
        }

        /// <summary>
        /// Reports whether the tenant's email settings pass EmailSettingsDto.IsValid and whether
        /// collaborators are enabled. Any missing level of the access settings counts as disabled.
        /// </summary>
        public async Task<PermissionsReviewConfigurationCheckDTO> CheckPermissionsReviewConfiguration(int tenantId)
        {
            var settings = await _settingsService.GetSettings(tenantId);

            var configurationCheck = new PermissionsReviewConfigurationCheckDTO
            {
                IsEmailConfigured = EmailSettingsDto.IsValid(settings.EmailSettings),
                AreCollaboratorsEnabled =
                    settings.AccessSettings?.EnterpriseAccessSettings?.IsPointCollaboratorsEnabled ?? false
            };

            return configurationCheck;
        }

        /// <summary>
        /// Delegates straight to the repository for the tenant's active permissions review.
        /// </summary>
        public Task AddSiteOwnersToActivePermissionsReview(int tenantId, int siteId,
            IEnumerable<int> principalIds, CollaboratorTypeEnum[] roleTypes)
        {
            return _taskRepository.AddSiteOwnersToActivePermissionsReview(tenantId, siteId, principalIds, roleTypes);
        }

        /// <summary>
        /// Passes the current UTC time along with the removal, so the repository receives when the
        /// owners were removed.
        /// </summary>
        public Task RemoveSiteOwnersFromActivePermissionsReview(int tenantId, int siteId,
            IEnumerable<int> principalIds)
        {
            return _taskRepository.RemoveSiteOwnersFromActivePermissionsReview(tenantId, siteId, principalIds,
                DateTime.UtcNow);
        }

        /// <summary>
        /// Loads one permissions review by id. SendManualRemindersToSiteOwners uses it to check the
        /// last manual send date.
        /// </summary>
        private async Task<PermissionsReviewDto> getPermissionsReviewDetails(int tenantId,
            int permissionsReviewId)
        {
            return await _taskRepository.GetPermissionsReviewDetailsById(tenantId, permissionsReviewId);
        }

        /// <summary>
        /// Both inactive content owner operations delegate to the repository with no extra logic.
        /// </summary>
        public Task AddSiteOwnersToInactiveContentSiteReview(int tenantId, int siteId,
            IEnumerable<int> principalIds)
        {
            return _taskRepository.AddSiteOwnersToInactiveContentReview(tenantId, siteId, principalIds);
        }

        public Task RemoveSiteOwnersFromInactiveContentSiteReview(int tenantId, int siteId,
            IEnumerable<int> principalIds)
        {
            return _taskRepository.RemoveSiteOwnersFromInactiveContentReview(tenantId, siteId, principalIds);
        }

        /// <summary>
        /// Creates inactive content review tasks for the requested sites, emails each assigned
        /// owner who has an address, and returns the ids of all created tasks.
        /// </summary>
        public async Task<IEnumerable<int>> CreateManualInactiveContentReviews(CreateManualInactiveContentReviewDTO options, IDateTimeProvider dateTimeProvider)
        {
            var inactiveContentTaskManager =
                _taskManagerFactory.GetTaskManager(TaskCategoryEnum.InactiveContent) as
                    InactiveContentTaskManager;

            // The request date comes from the injected provider, while the due date below reads
            // DateTime.UtcNow directly.
            var requestDate = dateTimeProvider.UtcNow;

            var inactiveContentDueDatePeriod =
                await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDueDatePeriod);

            // The due date is the configured number of work days after now. For example, with an
            // option value of 10, AddWorkDays(10) is applied to the current UTC time.
            var dueDate = DateTime.UtcNow.AddWorkDays(inactiveContentDueDatePeriod);

            var createdTasks =
                await inactiveContentTaskManager.CreateTask(
                        new InactiveContentTaskCreationOptions(options.TenantId, requestDate, dueDate, options.SiteIds))
                    as InactiveContentTaskCreationResult;

            // A null result, or a result of another type, stops the method before any tenant
            // lookup or email work and returns an empty list.
            if (createdTasks == null)
            {
                return new List<int>();
            }


            // The tenant is needed only for its first installation date, and GetValueOrDefault
            // turns a missing date into DateTime.MinValue.
            var tenant = await _tenantService.GetTenantByDatabaseId(options.TenantId);

            var tenantGuid = Guid.Parse(options.TenantGuid);
            var emailSender = _emailSenderFactory.CreateDatabaseEmailSender(tenantGuid);

            var emailRequests = new List<EmailRequestDTO>();

            var inactiveContentThreshold =
                await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays);
            // Cached settings feed the supported actions, the custom message, the logo and the
            // subject. The InactiveContentSettings and AutomationSettings levels are not
            // null-checked, unlike the email settings.
            var cachedSettings = await _settingsService.GetCachedSettings(options.TenantId);
            var supportedActions =
                cachedSettings.InactiveContentSettings.AutomationSettings.SupportedActions;

            var templateCustomizationOptions = new SiteOwnerInactiveContentEmailCustomizationOptions
            {
                CustomMessage = cachedSettings.InactiveContentSettings.EmailSettings?.CustomMessage,
                LogoUrl = cachedSettings.EmailSettings?.LogoUrl
            };

            var emailSubject = cachedSettings.InactiveContentSettings.EmailSettings?.CustomSubject;

            // Reviews are grouped by task in the result. Flattening them gives one entry per
            // review, and each entry becomes one email candidate.
            var taskList = createdTasks.InactiveContentReviewsByTask.Values.SelectMany(t => t).ToList();

            // Entries with no assigned user email are skipped for mailing, but they are still
            // included in the returned ids.
            foreach (var inactiveContentTask in taskList.Where(tl =>
                         !string.IsNullOrEmpty(tl.AssignedToUserEmail)))
            {
                try
                {
                    // Template data combines the threshold, the due period, the supported actions,
                    // the customization options and the subject for the new-task template.
                    var inactiveContentTemplateData = SiteOwnerInactiveContentService
                        .GetSiteOwnerInactiveContentTemplateData(
                            inactiveContentTask,
                            inactiveContentThreshold, supportedActions, inactiveContentDueDatePeriod,
                            InactiveContentEmailTemplateTypeEnum.NewTaskCreatedTemplate, tenant.FirstInstallationDate.GetValueOrDefault(),
                            templateCustomizationOptions, emailSubject);

                    emailRequests.Add(
                        SiteOwnerInactiveContentService.GetEmailRequest(inactiveContentTask.TenantId,
                            inactiveContentTemplateData));
                    
                }
                catch (Exception exception)
                {
                    // A failure building one email is logged and skipped, so the remaining owners
                    // are still mailed.
                    LogManager.WriteException(exception,
                        "Error while generating manual inactive content review.", false);
                }
            }

            // All requests go out in a single call after the loop, including when the list is
            // empty.
            await emailSender.SendEmailsAsync(emailRequests);

            // Returns the task id of every flattened entry, whether or not an email was built for
            // it.
            return taskList.Select(x => x.TaskId);
        }

        /// <summary>
        /// Performs the same email and collaborator checks as CheckPermissionsReviewConfiguration,
        /// returned in the inactive content DTO type.
        /// </summary>
        public async Task<InactiveContentReviewConfigurationCheckDTO> CheckInactiveContentReviewConfiguration(
            int tenantId)
        {
            var settings = await _settingsService.GetSettings(tenantId);

            var configurationCheck = new InactiveContentReviewConfigurationCheckDTO
            {
                IsEmailConfigured = EmailSettingsDto.IsValid(settings.EmailSettings),
                AreCollaboratorsEnabled =
                    settings.AccessSettings?.EnterpriseAccessSettings?.IsPointCollaboratorsEnabled ?? false
            };

            return configurationCheck;
        }
    }
}
