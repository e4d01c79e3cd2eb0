/*
 * Serves tenant settings over HTTP under the settings prefix: reading and saving settings, sending
 * a test email, previewing email templates and validating a logo image. Several actions take the
 * tenant from the request principal cast to PointClaimsPrincipal, while the preview and
 * connected-tenant routes take it from the URL and the test email takes it from the access-token
 * context. Saving runs in a fixed order: the report schedule is adjusted first, the settings
 * service then stores the DTO, and finally a sync command carrying the service's flag is published
 * on the bus. The controller's only state is its injected services.
 */
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Repositories;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.ActionFilters;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Email.Templates;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.TaskMaster;
using BackendSyncCommand = MivaVex.SecurityManager.Application.Bus.SettingsUpdateCommand;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// Routes are relative to settings, and the empty Route on Settings() maps GET settings itself.
    /// </summary>
    [LicenseStatus]
    [RoutePrefix("settings")]
    public class SettingsController : ApiController
    {
        private readonly ISettingsService _settingsService;
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        /// <summary>
        /// Used here only to re-ensure the Reports system job after its schedule changes.
        /// </summary>
        private readonly SecurityManagerApplication _app;
        /// <summary>
        /// Together with _globalOptionsService, this repository holds the Reports job schedule,
        /// which updateScheduleReportTime keeps in step with the stored report time.
        /// </summary>
        private readonly IPersistedSystemJobRepository _persistedSystemJobRepository;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IEmailTemplateProvider _emailTemplateProvider;
        /// <summary>
        /// Receives the backend sync command once UpdateSettings has stored the settings.
        /// </summary>
        private readonly ICommandBus _bus;

        public SettingsController(ISettingsService settingsService, IEmailSenderFactory emailSenderFactory, IPointSecurityContextFactory pointSecurityContextFactory,
            SecurityManagerApplication app, IPersistedSystemJobRepository persistedSystemJobRepository, IGlobalOptionsService globalOptionsService,
            IEmailTemplateProvider emailTemplateProvider, ICommandBus bus)
        {
            _settingsService = settingsService;
            _emailSenderFactory = emailSenderFactory;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _app = app;
            _persistedSystemJobRepository = persistedSystemJobRepository;
            _globalOptionsService = globalOptionsService;
            _emailTemplateProvider = emailTemplateProvider;
            _bus = bus;
        }

        /// <summary>
        /// The sender is built from the email settings in the request body rather than stored
        /// settings, and the success message names the recipients it was sent to.
        /// </summary>
        [OnlyGAPolicy]
        [HttpPost]
        [Route("send-test-email")]
        public async Task<IHttpActionResult> SendTestEmail([FromBody]TestEmailDTO testEmailData, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            try
            {
                var emailSender = _emailSenderFactory.CreateConcreteEmailSender(authenticationContext.TenantGuid, testEmailData.EmailSettings);
                var messageDto = new MessageDataDTO(testEmailData.SendTo, "MivaVex Point Test", new TestEmailTemplate { LogoUrl = testEmailData.EmailSettings.LogoUrl });
                await emailSender.SendEmailAsync(messageDto);

                string message = AppResources.Email.Test.EmailSentToRecipients(testEmailData.SendTo);
                return Ok(new { message });
            }
            catch (Exception ex)
            {
                // Rethrowing with a bare throw keeps the original stack trace, so the caller still
                // gets the failure after it is logged.
                LogManager.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Requires User to be a PointClaimsPrincipal, because principal.TenantGuid is read without
        /// a null check.
        /// </summary>
        [OnlyGAPolicy]
        [HttpPost]
        [Route("update")]
        public async Task<IHttpActionResult> UpdateSettings([FromBody]SettingsDto settings)
        {
            await new SynchronizationContextRemover();
            var principal = User as PointClaimsPrincipal;

            // Runs synchronously before the service update. A changed report time is therefore
            // already written to the job schedule and the global option even if UpdateSettings
            // then fails.
            updateScheduleReportTime(settings);
            (SettingsDto updatedSettings, bool systemJobScheduleChanged) updateResult = await _settingsService.UpdateSettings(principal.TenantGuid, settings);

            // The flag from the service's tuple result travels in the command. Publishing comes
            // after the save, so a save that throws publishes nothing.
            await _bus.Publish(new BackendSyncCommand(updateResult.systemJobScheduleChanged), Parameters.BackendSyncQueueName);

            return Ok(updateResult.updatedSettings);
        }

        [OnlyGAPolicy]
        [HttpGet]
        [Route("")]
        public async Task<IHttpActionResult> Settings()
        {
            await new SynchronizationContextRemover();
            var principal = User as PointClaimsPrincipal;
            var settings = await _settingsService.GetSettings(principal.TenantGuid);

            return Ok(settings);
        }

        [OnlyGAPolicy]
        [HttpGet]
        [Route("protected-api-form")]
        public async Task<IHttpActionResult> GetProtectedApiFormAnswers()
        {
            await new SynchronizationContextRemover();
            var principal = User as PointClaimsPrincipal;
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(principal);
            var answers = await _settingsService.GetProtectedApiFormAnswers(principal.TenantGuid, securityContext);
            return Ok(answers);
        }

        /// <summary>
        /// Allows anonymous access. The tenant id is a string parsed with Guid.Parse, so a
        /// malformed value throws FormatException. The preview HTML is returned as a raw response
        /// with a text/html content type instead of serialized JSON.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        [Route("{tenantId}/preview-mail/{taskCategory}")]
        public async Task<HttpResponseMessage> GetPreviewTemplate(string tenantId, TaskCategoryEnum taskCategory)
        {
            await new SynchronizationContextRemover();
            var previewService = new EmailPreviewService(_settingsService, _emailTemplateProvider);
            var result = await previewService.GeneratePreviewTemplate(Guid.Parse(tenantId), taskCategory);

            Request.Headers.AcceptEncoding.Clear();
            HttpResponseMessage response = new HttpResponseMessage();
            response.Content = new StringContent(result);
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");
            return response;
        }

        /// <summary>
        /// Any exception from ValidateImage, whatever its cause, becomes a 400 with one fixed
        /// message and is not logged here.
        /// </summary>
        [HttpPost]
        [Route("validate-email-image")]
        public async Task<IHttpActionResult> ValidateLogoImage([FromBody] string imageData)
        {
            await new SynchronizationContextRemover();
            try
            {
                var imageValidation = await ImageHelper.ValidateImage(imageData);
                return Ok(imageValidation);
            }
            catch (Exception)
            {
                return BadRequest("Invalid image format");
            }
        }

        /// <summary>
        /// Uses the same preview service as GetPreviewTemplate, but the tenant comes from the
        /// principal and OnlyGAPolicy applies.
        /// </summary>
        [HttpGet]
        [OnlyGAPolicy]
        [Route("email-template/{taskCategory}")]
        public async Task<IHttpActionResult> GetEmailTemplateSettings(TaskCategoryEnum taskCategory)
        {
            await new SynchronizationContextRemover();
            var principal = User as PointClaimsPrincipal;
            var previewService = new EmailPreviewService(_settingsService, _emailTemplateProvider);
            var settings = await previewService.GetEmailTemplateSettings(principal.TenantGuid, taskCategory);

            return Ok(settings);
        }

        /// <summary>
        /// Only the time of day is compared. A new 08:30 on any date against a stored 08:30 changes
        /// nothing, while 09:00 updates the Reports job schedule, then the stored option, then the
        /// running job. Both async option calls block with GetAwaiter().GetResult(), and
        /// settings.EmailSettings must not be null.
        /// </summary>
        private void updateScheduleReportTime(SettingsDto settings)
        {
            var newTime = settings.EmailSettings.ScheduledReportsJobTime;
            var currentTime = _globalOptionsService.GetOption_DateTime(OptionIDEnum.TimeOfDayToSendReports).GetAwaiter().GetResult();

            if (newTime.TimeOfDay != currentTime.TimeOfDay)
            {
                var schedule = _persistedSystemJobRepository.GetJobSchedule(MivaVex.SecurityManager.Base.Enums.PersistedJobTypeEnum.Reports);
                // The schedule takes newTime as given, while the global option below stores
                // newTime.ToUniversalTime().
                schedule.StartTime = newTime;

                _persistedSystemJobRepository.SetJobSchedule(MivaVex.SecurityManager.Base.Enums.PersistedJobTypeEnum.Reports, schedule);
                _globalOptionsService.UpdateOption(OptionIDEnum.TimeOfDayToSendReports, newTime.ToUniversalTime()).GetAwaiter().GetResult();
                // Called last, so the job is re-ensured only after its new schedule has been
                // persisted.
                _app.ReEnsureSystemJob(MivaVex.SecurityManager.Base.Enums.PersistedJobTypeEnum.Reports);
            }
        }

        /// <summary>
        /// Takes the tenant GUID from the route instead of the principal.
        /// </summary>
        [OnlyGAPolicy]
        [HttpGet]
        [Route("connectedTenant/{tenantGuid}")]
        public async Task<IHttpActionResult> GetConnectedTenantSettings(Guid tenantGuid)
        {
            await new SynchronizationContextRemover();
            var settings = await _settingsService.GetConnectedTenantSettings(tenantGuid);
            return Ok(settings);
        }
    }
}
