/*
 * Manages report subscriptions: it builds the dialog contexts, creates, updates, pauses, resumes
 * and deletes subscriptions, and generates and delivers their reports. On create and update, email
 * recipients are resolved to principal IDs and stored as one semicolon-joined string. A SharePoint
 * upload URL is resolved into a site ID and GUID fields before the subscription repository saves
 * the record. The dialog methods reverse this by splitting the string and mapping each ID to a
 * people picker principal. Every change to an existing subscription first goes through
 * throwExceptionIfNotAllowed, which checks the tenant and either ownership or global write access.
 * For delivery, ShouldSendSubscriptionNow decides whether a subscription is due, then
 * GenerateAndSendReports exports, sends and stamps it.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.DTO.ReportScheduling;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Export;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using MivaVex.SecurityManager.Business.Subscriptions;
using MivaVex.Standard.Net.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using ExportFormatTypeEnum = MivaVex.SecurityManager.Base.Enums.Reports.ExportFormatTypeEnum;
using ReportTypeEnum = MivaVex.SecurityManager.Base.Enums.Reports.ReportTypeEnum;
using Subscription = MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports.SubscriptionInfo;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class ScheduledReportsService : IScheduledReportsService
    {
        /// <summary>
        /// Collaborators injected through the constructor and never reassigned; the repositories do
        /// all persistence, and the mapper turns repository records into dialog DTOs.
        /// </summary>
        private readonly ITenantRepository _tenantRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly ISubscriptionsRepository _subscriptionsRepository;
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly IReportGenerationService _reportGenerationService;
        private readonly IExportService _exportService;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPrincipalService _principalService;
        private readonly IScheduleReportSetSender _scheduleReportSetSender;
        private readonly ISettingsService _settingsService;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IMapper _mapper;

        public ScheduledReportsService(ITenantRepository tenantRepository
            , ISitesRepository sitesRepository
            , ISubscriptionsRepository subscriptionsRepository
            , IEmailSenderFactory emailSenderFactory
            , IReportGenerationService reportGenerationService
            , IExportService exportService
            , IPrincipalRepository principalRepository
            , IPrincipalService principalService
            , IScheduleReportSetSender scheduleReportSetSender
            , ISettingsService settingsService
            , IGlobalOptionsService globalOptionsService
            , IMapper mapper)
        {
            _tenantRepository = tenantRepository;
            _sitesRepository = sitesRepository;
            _subscriptionsRepository = subscriptionsRepository;
            _emailSenderFactory = emailSenderFactory;
            _reportGenerationService = reportGenerationService;
            _exportService = exportService;
            _principalRepository = principalRepository;
            _principalService = principalService;
            _scheduleReportSetSender = scheduleReportSetSender;
            _settingsService = settingsService;
            _globalOptionsService = globalOptionsService;
            _mapper = mapper;
        }

        /// <summary>
        /// Only the three listed LEE values allow scheduled reports; every other edition returns
        /// false.
        /// </summary>
        public bool AreScheduledReportsAllowedToRun(LEE licenseEdition)
        {
            return licenseEdition == LEE.LicensePermium
                   || licenseEdition == LEE.LicenseEnterprise
                   || licenseEdition == LEE.LicenseTrial;
        }

        public Task<List<Subscription>> GetAllSubscriptionsForTenant(int tenantId)
        {
            return _subscriptionsRepository.GetAllSubscriptionsForTenant(tenantId);
        }

        /// <summary>
        /// Starts the owner's subscription query and the email settings query together and awaits
        /// both, so reading .Result afterwards does not block. All recipient IDs from every
        /// subscription are gathered into one lazy sequence, so the principals are fetched in a
        /// single batched call instead of one call per subscription.
        /// </summary>
        public async Task<ScheduleReportContextDTO> GetScheduleReportDialogContext(int tenantId, int userId)
        {
            Task<List<Subscription>> subscriptionsTask = _subscriptionsRepository.GetSubscriptionsByOwnerId(tenantId, userId);
            Task<global::MivaVex.SecurityManager.Base.DTO.Settings.Email.EmailSettingsDto> emailSettingsTask = _settingsService.GetEmailSettings(tenantId);

            await Task.WhenAll(subscriptionsTask, emailSettingsTask);

            // Each stored list looks like "12;7;12". Every segment must parse as an integer,
            // because int.Parse throws on anything else. Null lists are filtered out first so
            // SelectMany gets no null sequence.
            IEnumerable<int> peoplePickerPrincipalIds = subscriptionsTask.Result
                .Where(x => x.EmailReceiversList != null)
                .SelectMany(x => x.EmailReceiversList?.Split(';').Select(int.Parse));

            Dictionary<int, PeoplePickerPrincipalDTO> peoplePickerPrincipals = await getPeoplePickerPrincipalsFromIds(tenantId, peoplePickerPrincipalIds);

            List<SubscriptionInfoDTO> subscriptions = subscriptionsTask.Result.Select(subscription =>
                _mapper.Map<Subscription, SubscriptionInfoDTO>(subscription, opt =>
                {
                    // AfterMap runs after the AutoMapper member mapping, so the schedule type,
                    // recurring day and recipients set here replace whatever the configured
                    // mapping produced.
                    opt.AfterMap((src, dest) =>
                    {
                        var scheduleData = ScheduleDTO.FromSchedule(src.Schedule);
                        dest.ScheduleType = scheduleData.ScheduleType;
                        dest.RecurringDay = scheduleData.RecurringDay;
                        // Each ID is looked up in the dictionary built above, so the order and any
                        // duplicates of the stored string are kept. "12;7;12" yields three
                        // entries, with principal 12 appearing twice.
                        dest.EmailReceiversList = subscription.EmailReceiversList?.Split(';')
                            .Select(int.Parse)
                            .Select(x => peoplePickerPrincipals[x])
                            .ToList();
                    });
                }))
                .ToList();

            // The send time is a global option shared by all subscriptions, not a per-subscription
            // value.
            DateTime scheduleTime = await _globalOptionsService.GetOption_DateTime(OptionIDEnum.TimeOfDayToSendReports);
            // Tells the dialog whether email delivery can be offered, based on the tenant's email
            // settings.
            bool isEmailConfigured = global::MivaVex.SecurityManager.Base.DTO.Settings.Email.EmailSettingsDto.IsValid(emailSettingsTask.Result);

            return new ScheduleReportContextDTO
            {
                ScheduleTime = scheduleTime,
                IsEmailConfigured = isEmailConfigured,
                ExistingSubscriptions = subscriptions,
            };
        }

        /// <summary>
        /// Same steps as the schedule dialog, but for one subscription. The subscription and the
        /// email settings are loaded concurrently, and principals are fetched only when the
        /// subscription has recipients.
        /// </summary>
        public async Task<EditSubscriptionContextDTO> GetEditSubscriptionDialogContext(int tenantId, int subscriptionId)
        {
            Task<Subscription> subscriptionTask = GetSubscriptionById(subscriptionId);
            Task<global::MivaVex.SecurityManager.Base.DTO.Settings.Email.EmailSettingsDto> emailSettingsTask = _settingsService.GetEmailSettings(tenantId);

            await Task.WhenAll(subscriptionTask, emailSettingsTask);

            // Stays null when there are no recipients, so the null-conditional below leaves
            // EmailReceiversList null in the DTO.
            Dictionary<int, PeoplePickerPrincipalDTO> peoplePickerPrincipals = null;
            if (subscriptionTask.Result.EmailReceiversList != null)
            {
                IEnumerable<int> peoplePickerPrincipalIds = subscriptionTask.Result.EmailReceiversList.Split(';').Select(int.Parse);
                peoplePickerPrincipals = await getPeoplePickerPrincipalsFromIds(tenantId, peoplePickerPrincipalIds);
            }

            DateTime scheduleTime = await _globalOptionsService.GetOption_DateTime(OptionIDEnum.TimeOfDayToSendReports);
            bool isEmailConfigured = global::MivaVex.SecurityManager.Base.DTO.Settings.Email.EmailSettingsDto.IsValid(emailSettingsTask.Result);

            var subscription = _mapper.Map<Subscription, SubscriptionInfoDTO>(subscriptionTask.Result, opt =>
            {
                opt.AfterMap((src, dest) =>
                {
                    var scheduleData = ScheduleDTO.FromSchedule(src.Schedule);
                    dest.ScheduleType = scheduleData.ScheduleType;
                    dest.RecurringDay = scheduleData.RecurringDay;
                    // Uses the dictionary values rather than re-walking the stored string.
                    // Duplicates therefore collapse ("12;7;12" gives two principals), and the
                    // order is the dictionary's order, not the stored order.
                    dest.EmailReceiversList = peoplePickerPrincipals?.Values;
                });
            });

            return new EditSubscriptionContextDTO
            {
                ScheduleTime = scheduleTime,
                IsEmailConfigured = isEmailConfigured,
                Subscription = subscription,
            };
        }

        /// <summary>
        /// Disabled subscriptions are never due. Otherwise the schedule decides, comparing the
        /// provider's current time with the last run time.
        /// </summary>
        public bool ShouldSendSubscriptionNow(Subscription subscription, IDateTimeProvider dateTimeProvider)
        {
            if (!subscription.IsEnabled)
            {
                return false;
            }

            // A subscription that has never run has no LastRunOn, so the never-run sentinel stands
            // in as its last-sent time.
            DateTime whenLastSent = subscription.LastRunOn.GetValueOrDefault(DateTimeUtils.NeverValue);
            return subscription.Schedule.ShouldRun(dateTimeProvider.Now, whenLastSent);
        }

        /// <summary>
        /// Records a successful send. It differs from MarkSubscriptionDeliveryFailed only in
        /// passing false for the flag and no error text.
        /// </summary>
        public Task MarkSubscriptionSent(int subscriptionId, DateTime lastTimeSent)
        {
            return _subscriptionsRepository.SetSubscriptionStatus(subscriptionId, lastTimeSent, false);
        }

        /// <summary>
        /// Records a failed delivery at the given time, storing the error text with the status.
        /// </summary>
        public Task MarkSubscriptionDeliveryFailed(int subscriptionId, DateTime lastTimeSent, string errorText)
        {
            return _subscriptionsRepository.SetSubscriptionStatus(subscriptionId, lastTimeSent, true, errorText);
        }

        /// <summary>
        /// Builds a Subscription from the dialog input. It either updates the subscription named by
        /// scheduleParams.ID or creates a new one, then attaches the requested report to that
        /// subscription ID, which it returns.
        /// </summary>
        public async Task<int> ScheduleReport(ScheduleReportDTO scheduleParams, IPointSecurityContext securityContext)
        {
            // The current user becomes the owner of a new subscription, and is also compared with
            // the owner when an existing one is updated.
            var currentUser = securityContext.GetUser(scheduleParams.TenantID);
            DateTime neverRunValue = DateTimeUtils.NeverValue;

            // A new schedule is seeded with the never-run sentinel as its last-run time, so it is
            // treated as never having run.
            ScheduleDTO scheduleData = new ScheduleDTO(scheduleParams.ScheduleType, scheduleParams.RecurringDay);
            Subscription subscription = new Subscription
            {
                TenantID = scheduleParams.TenantID,
                SubscriptionOwnerPrincipalID = currentUser.Id,
                Name = scheduleParams.Name,
                Schedule = scheduleData.ToSchedule(neverRunValue),
                IsEnabled = true
            };

            // Recipients are only processed when email delivery is requested and a list is
            // supplied. Otherwise the email fields of the new Subscription are left at their
            // defaults.
            if (scheduleParams.SendToEmail && scheduleParams.EmailReceiversList != null)
            {
                var emailReceiversIDs = new List<int>();
                // Makes sure each people picker entry exists as a principal in the tenant and
                // returns their principal IDs for storage.
                EnsuredPrincipalsResult ensurePrincipalsResult = await _principalService.EnsurePeoplePickerPrincipals(scheduleParams.TenantID, scheduleParams.EmailReceiversList.ToList());

                emailReceiversIDs.AddRange(ensurePrincipalsResult.EnsuredPrincipals.Select(x => x.PrincipalID));

                subscription.SendToEmail = true;
                // IDs 12 and 7 are stored as "12;7". An empty result stores null rather than an
                // empty string, which the dialog methods treat as having no recipients.
                subscription.EmailReceiversList = emailReceiversIDs.Any() ? string.Join(";", emailReceiversIDs) : null;
                subscription.EmailCustomMessage = scheduleParams.EmailCustomMessage;
            }

            if (scheduleParams.SendToSharePoint)
            {
                // Turns the user-entered upload URL into the site ID, subsite and document library
                // GUIDs and a normalized URL, and all of these are stored on the subscription.
                var resolveSharePointUrl = new ResolveSharePointUrl(_tenantRepository, _sitesRepository);
                (int siteId, Guid subsiteGuid, Guid docLibGuid, string normalizedUrl) ensureUrlResult = await resolveSharePointUrl.EnsureUrl(scheduleParams.TenantID, scheduleParams.SharePointUploadUrl);

                subscription.SendToSharePoint = true;
                subscription.UploadSiteID = ensureUrlResult.siteId;
                subscription.SharePointUploadUrl = ensureUrlResult.normalizedUrl;
                subscription.SharePointSubsiteGuid = ensureUrlResult.subsiteGuid;
                subscription.SharePointDocLibGuid = ensureUrlResult.docLibGuid;
            }
             
            int subscriptionId;
            // A supplied ID means an edit of an existing subscription. The caller must own it or
            // have global write access, and it must belong to the same tenant.
            if (scheduleParams.ID.HasValue)
            {
                subscriptionId = scheduleParams.ID.Value;
                bool isMivaVexPointAdmin = securityContext.GetBasePermissions(scheduleParams.TenantID).HasGlobalWriteAccess;
                await throwExceptionIfNotAllowed(subscriptionId, scheduleParams.TenantID, isMivaVexPointAdmin, currentUser);
                await _subscriptionsRepository.UpdateSubscription(subscriptionId, subscription);
            }
            else
            {
                subscriptionId = await _subscriptionsRepository.CreateSubscription(subscription);
            }

            // Runs for both new and updated subscriptions, adding the report described by
            // scheduleParams under the resolved subscription ID.
            await _subscriptionsRepository.ScheduleReport(scheduleParams, subscriptionId);
            return subscriptionId;
        }

        /// <summary>
        /// Rewrites an existing subscription from the edit dialog. A missing ID throws
        /// ArgumentException, and the access check runs before any principal or URL resolution.
        /// </summary>
        public async Task UpdateSubscription(SubscriptionInfoDTO subscriptionInfo, IPointSecurityContext securityContext)
        {
            var isMivaVexPointAdmin = securityContext.GetBasePermissions(subscriptionInfo.TenantID).HasGlobalWriteAccess;
            var currentUser = securityContext.GetUser(subscriptionInfo.TenantID);
            ScheduleDTO schedule = new ScheduleDTO(subscriptionInfo.ScheduleType, subscriptionInfo.RecurringDay);

            if (!subscriptionInfo.ID.HasValue)
            {
                throw new ArgumentException("Subscription ID missing");
            }

            await throwExceptionIfNotAllowed(subscriptionInfo.ID.Value, subscriptionInfo.TenantID, isMivaVexPointAdmin, currentUser);

            var emailReceiversIDs = new List<int>();
            // Only the ID, name and schedule are set here. The email and SharePoint fields are
            // filled in below only when their delivery options are on, and the record is then
            // passed whole to UpdateSubscription.
            Subscription subscription = new Subscription
            {
                ID = subscriptionInfo.ID.Value,
                Name = subscriptionInfo.Name,
                Schedule = schedule.ToSchedule(DateTimeUtils.NeverValue)
            };

            if (subscriptionInfo.SendToEmail && subscriptionInfo.EmailReceiversList != null)
            {
                EnsuredPrincipalsResult ensurePrincipalsResult = await _principalService.EnsurePeoplePickerPrincipals(subscriptionInfo.TenantID, subscriptionInfo.EmailReceiversList.ToList());

                emailReceiversIDs.AddRange(ensurePrincipalsResult.EnsuredPrincipals.Select(x => x.PrincipalID));

                subscription.SendToEmail = true;
                // Uses the same storage format as ScheduleReport: a semicolon-joined ID string, or
                // null when no principals were resolved.
                subscription.EmailReceiversList = emailReceiversIDs.Any() ? string.Join(";", emailReceiversIDs) : null;
                subscription.EmailCustomMessage = subscriptionInfo.EmailCustomMessage;
            }

            if (subscriptionInfo.SendToSharePoint)
            {
                var resolveSharePointUrl = new ResolveSharePointUrl(_tenantRepository, _sitesRepository);
                (int siteId, Guid subsiteGuid, Guid docLibGuid, string normalizedUrl) ensureUrlResult = await resolveSharePointUrl.EnsureUrl(subscriptionInfo.TenantID, subscriptionInfo.SharePointUploadUrl);

                subscription.SendToSharePoint = true;
                subscription.UploadSiteID = ensureUrlResult.siteId;
                subscription.SharePointUploadUrl = ensureUrlResult.normalizedUrl;
                subscription.SharePointSubsiteGuid = ensureUrlResult.subsiteGuid;
                subscription.SharePointDocLibGuid = ensureUrlResult.docLibGuid;
            }

            await _subscriptionsRepository.UpdateSubscription(subscription.ID, subscription);
        }

        /// <summary>
        /// Turns a report name template into the display caption used as the base of the exported
        /// file name.
        /// </summary>
        public string GetReportName(string reportNameTemplate)
        {
            return EmailUtilities.FormatReportsCaption(reportNameTemplate);
        }

        /// <summary>
        /// Deletes whole subscriptions first, then individual scheduled reports. Every target is
        /// access-checked against the request's tenant and the current user before it is removed.
        /// </summary>
        public async Task DeleteScheduledReport(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequest, IPointSecurityContext securityContext)
        {
            var isMivaVexPointAdmin = securityContext.GetBasePermissions(scheduledReportsAndSubscriptionsActionRequest.TenantId).HasGlobalWriteAccess;
            var currentUser = securityContext.GetUser(scheduledReportsAndSubscriptionsActionRequest.TenantId);

            // An entry is routed by IsSubscription. An entry without the matching ID is ignored
            // rather than rejected.
            var subscriptionsToDelete = scheduledReportsAndSubscriptionsActionRequest.ScheduledReportsAndSubscriptions.Where(x => x.IsSubscription && x.SubscriptionId.HasValue);
            var scheduledReportsToDelete = scheduledReportsAndSubscriptionsActionRequest.ScheduledReportsAndSubscriptions.Where(x => !x.IsSubscription && x.ScheduledReportId.HasValue);

            foreach (ScheduledReportAndSubscriptionRequestDTO subToDelete in subscriptionsToDelete)
            {
                if (subToDelete.SubscriptionId != null)
                {
                    await throwExceptionIfNotAllowed(subToDelete.SubscriptionId.Value, scheduledReportsAndSubscriptionsActionRequest.TenantId, isMivaVexPointAdmin, currentUser);

                    await _subscriptionsRepository.DeleteSubscriptionById(subToDelete.SubscriptionId.Value);
                }
            }

            foreach (ScheduledReportAndSubscriptionRequestDTO subToDelete in scheduledReportsToDelete)
            {
                if (subToDelete.ScheduledReportId != null)
                {
                    // A report that cannot be found is skipped without error.
                    var scheduledReportInfo = await _subscriptionsRepository.GetScheduledReportById(subToDelete.ScheduledReportId.Value);

                    if (scheduledReportInfo != null)
                    {
                        // The report's set ID is passed as the subscription ID, so the permission
                        // check is made against the subscription that owns the report.
                        await throwExceptionIfNotAllowed(scheduledReportInfo.ScheduledReportSetID, scheduledReportsAndSubscriptionsActionRequest.TenantId, isMivaVexPointAdmin, currentUser);
                        await _subscriptionsRepository.DeleteScheduledReportById(subToDelete.ScheduledReportId.Value);

                        // The parent is reloaded after the delete so its report list no longer
                        // includes the removed report. When that list becomes empty, the
                        // subscription itself is deleted too.
                        var subscriptionInfo = await _subscriptionsRepository.GetSubscriptionById(scheduledReportInfo.ScheduledReportSetID);
                        if (!subscriptionInfo.ScheduledReports.Any())
                        {
                            await _subscriptionsRepository.DeleteSubscriptionById(subscriptionInfo.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pause and start share one routine that differs only in the enabled value written.
        /// </summary>
        public Task PauseScheduledReport(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequest, IPointSecurityContext securityContext)
        {
            return updateSubscriptionEnabledState(scheduledReportsAndSubscriptionsActionRequest, securityContext, false);
        }

        public Task StartScheduledReport(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequest, IPointSecurityContext securityContext)
        {
            return updateSubscriptionEnabledState(scheduledReportsAndSubscriptionsActionRequest, securityContext, true);
        }

        /// <summary>
        /// Exports every report of the subscription, hands the whole set to the sender, then stamps
        /// the subscription as sent at the current UTC time. A failed single export does not stop
        /// the run; it is only reported through its status. An exception from the sender skips the
        /// stamp.
        /// </summary>
        public async Task GenerateAndSendReports(Subscription subscription)
        {
            List<ExportedReportSetDTO> exportedReportsData = await generateSubscriptionReports(subscription);

            await _scheduleReportSetSender.SendReportSetAsync(subscription, exportedReportsData);
            await MarkSubscriptionSent(subscription.ID, DateTime.UtcNow);
        }

        public Task<Subscription> GetSubscriptionById(int subscriptionId)
        {
            return _subscriptionsRepository.GetSubscriptionById(subscriptionId);
        }

        /// <summary>
        /// Produces one ExportedReportSetDTO per scheduled report, in the subscription's order. The
        /// owner must exist, because every export runs as that owner's PointUser.
        /// </summary>
        private async Task<List<ExportedReportSetDTO>> generateSubscriptionReports(Subscription subscription)
        {
            var exportedReportsData = new List<ExportedReportSetDTO>();
            UserDto user = await _principalRepository.GetUser(subscription.SubscriptionOwnerPrincipalID);

            // A missing owner aborts the whole run before any report is exported, so nothing
            // reaches the sender.
            if (user == null)
            {
                throw new Exception($"Sending scheduled reports failed while fetching subscription owner data for subscriptionID: {subscription.ID}; SubscriptionOwnerID: {subscription.SubscriptionOwnerPrincipalID};");
            }

            var pointUser = new PointUser(user.Guid) { UserName = user.Name };
            foreach (ScheduledReportInfo report in subscription.ScheduledReports)
            {
                var exportedReport = new ExportedReportSetDTO();
                try
                {
                    // The filters hash is URL-encoded once, and that encoded form is used both in
                    // the report key and as the queued report's FilterHash.
                    var filterHash = HttpUtility.UrlEncode(report.FiltersHash);

                    // The report key is derived from the owner ID, the encoded filters, the format
                    // and the report name. The same report and filters for the same owner
                    // therefore give the same key.
                    var queuedReport = new QueuedReport
                    {
                        ReportKey = _reportGenerationService.GenerateReportKey(subscription.SubscriptionOwnerPrincipalID.ToString(), filterHash, report.ReportFormat.ToString(), report.ReportName),
                        ExportType = (ExportFormatTypeEnum) report.ReportFormat,
                        ReportType = (ReportTypeEnum) report.ReportTypeEnumId,
                        ReportName = report.ReportName,
                        TenantId = subscription.TenantID,
                        CancellationToken = CancellationToken.None,
                        FilterHash = filterHash,
                        PointUser = pointUser,
                    };

                    // The file name is built before the export runs, so a report whose export
                    // throws still carries its name. A Pdf format gives "caption.pdf"; any other
                    // format gives "caption.xlsx".
                    exportedReport.ReportName = GetReportName(queuedReport.ReportName) + getExportedFileExtension((ExportFormatTypeEnum) report.ReportFormat);
                    exportedReport.ExportFormat = queuedReport.ExportType;

                    // The returned state is stored as is, so the sender can tell completed exports
                    // from non-completed ones.
                    ReportStateEnum exportState = await _exportService.ExportScheduled(queuedReport);
                    exportedReport.ReportKey = queuedReport.ReportKey;
                    exportedReport.ExportStatus = exportState;
                }
                catch (Exception exception)
                {
                    exportedReport.ExportStatus = Base.Enums.Reports.ReportStateEnum.Failed;
                    LogManager.WriteException(exception, getAdditionalEventLogInformation(report), false);
                }
                finally
                {
                    // The entry is added in finally, so every scheduled report contributes exactly
                    // one entry whether its export succeeded or failed.
                    exportedReportsData.Add(exportedReport);
                }
            }

            return exportedReportsData;
        }

        /// <summary>
        /// Builds the extra event log text for a failed export, naming the report type ID and its
        /// set ID.
        /// </summary>
        private string getAdditionalEventLogInformation(ScheduledReportInfo report)
        {
            return $"Sending Scheduled Reports failed while exporting scheduled reportId: {report.ReportTypeEnumId}; Status: {Base.Enums.Reports.ReportStateEnum.Failed}; SubscriptionId: {report.ScheduledReportSetID}.";
        }

        /// <summary>
        /// Pdf maps to ".pdf"; every other format falls through to ".xlsx".
        /// </summary>
        private string getExportedFileExtension(ExportFormatTypeEnum exportFormatType)
        {
            return exportFormatType == ExportFormatTypeEnum.Pdf ? ".pdf" : ".xlsx";
        }

        /// <summary>
        /// Applies the enabled flag to every entry that has a SubscriptionId, whatever its
        /// IsSubscription value. Entries without one are skipped, and each update is preceded by
        /// its own access check.
        /// </summary>
        private async Task updateSubscriptionEnabledState(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequest, IPointSecurityContext securityContext, bool newState)
        {
            bool isMivaVexPointAdmin = securityContext.GetBasePermissions(scheduledReportsAndSubscriptionsActionRequest.TenantId).HasGlobalWriteAccess;
            var currentUser = securityContext.GetUser(scheduledReportsAndSubscriptionsActionRequest.TenantId);

            foreach (ScheduledReportAndSubscriptionRequestDTO subscription in scheduledReportsAndSubscriptionsActionRequest.ScheduledReportsAndSubscriptions)
            {
                if (subscription.SubscriptionId.HasValue)
                {
                    await throwExceptionIfNotAllowed(subscription.SubscriptionId.Value, scheduledReportsAndSubscriptionsActionRequest.TenantId, isMivaVexPointAdmin, currentUser);

                    await _subscriptionsRepository.SetSubscriptionEnabled(subscription.SubscriptionId.Value, newState);
                }
            }
        }

        /// <summary>
        /// When no subscription exists for the ID, the method returns without throwing. Otherwise a
        /// tenant mismatch throws first, and then a caller who is neither the owner nor a holder of
        /// global write access is rejected. For example, user 5 acting on a subscription owned by
        /// 9, without admin rights, throws.
        /// </summary>
        private async Task throwExceptionIfNotAllowed(int subscriptionId, int tenantId, bool isMivaVexPointAdmin, UserDto currentUser)
        {
            var subInfo = await _subscriptionsRepository.GetSubscriptionById(subscriptionId);

            if (subInfo == null)
            {
                return;
            }

            if (subInfo.TenantID != tenantId)
            {
                throw new Exception("Access denied. The subscription does not belong to this tenant.");
            }

            if (!isMivaVexPointAdmin && currentUser.Id != subInfo.SubscriptionOwnerPrincipalID)
            {
                throw new Exception("Access denied. Only admins are allowed to update subscriptions created by other users.");
            }
        }

        /// <summary>
        /// Returns principals keyed by principal ID for the lookups in the dialog methods. A null
        /// or empty ID set returns an empty dictionary without calling the repository.
        /// </summary>
        private async Task<Dictionary<int, PeoplePickerPrincipalDTO>> getPeoplePickerPrincipalsFromIds(int tenantId, IEnumerable<int> ids)
        {
            if (ids == null)
            {
                return new Dictionary<int, PeoplePickerPrincipalDTO>();
            }

            // Distinct collapses repeated IDs from several subscriptions, such as 12 appearing in
            // two lists, so each principal is requested once.
            List<int> idsList = ids.Distinct().ToList();
            if (!idsList.Any())
            {
                return new Dictionary<int, PeoplePickerPrincipalDTO>();
            }

            // ToDictionary throws if the repository returns the same PrincipalID twice. IDs the
            // repository does not return are simply absent from the dictionary.
            return (await _principalRepository.GetAllPrincipals(tenantId, idsList.ToList(), CancellationToken.None))
                .ToDictionary(x => x.PrincipalID, x => _mapper.Map<PrincipalInfo, PeoplePickerPrincipalDTO>(x));
        }
    }
}
