/*
 * Produces email previews and template settings per tenant for two task categories, permissions
 * review and lifecycle management. Public methods switch on the category and hand off to private
 * builders; any other category yields a completed task holding null. Previews fill the templates
 * with fixed sample data and the tenant's customization settings, then render through the shared
 * template provider. Template settings combine the category's custom subject with the sender
 * address from the active email mode.
 */
using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner.Models;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Email
{
    /// <summary>
    /// Holds no state besides the two injected services, so one instance can serve any tenant.
    /// </summary>
    public class EmailPreviewService
    {
        private readonly ISettingsService _settingsService;
        private readonly IEmailTemplateProvider _emailTemplateProvider;

        public EmailPreviewService(ISettingsService settingsService, IEmailTemplateProvider emailTemplateProvider)
        {
            _settingsService = settingsService;
            _emailTemplateProvider = emailTemplateProvider;
        }

        /// <summary>
        /// Null rather than an exception is the result for unsupported categories, so callers must
        /// handle a null preview.
        /// </summary>
        public Task<string> GeneratePreviewTemplate(Guid tenantId, TaskCategoryEnum taskTaskCategory)
        {
            switch (taskTaskCategory)
            {
                case TaskCategoryEnum.PermissionsReview:
                    return generatePermissionsReviewPreviewTemplate(tenantId);
                case TaskCategoryEnum.LifecycleManagement:
                    return generateLifecycleManagementPreviewTemplate(tenantId);
                default:
                    return Task.FromResult((string)null);
            }
        }

        /// <summary>
        /// Same dispatch as the preview method: two categories get settings, any other returns
        /// null.
        /// </summary>
        public Task<EmailTemplateSettingsDTO> GetEmailTemplateSettings(Guid tenantId, TaskCategoryEnum taskCategory)
        {
            switch (taskCategory)
            {
                case TaskCategoryEnum.PermissionsReview:
                    return getPermissionsReviewTemplateSettings(tenantId);
                case TaskCategoryEnum.LifecycleManagement:
                    return getLifecycleManagementTemplateSettings(tenantId);
                default:
                    return Task.FromResult((EmailTemplateSettingsDTO)null);
            }
        }

        /// <summary>
        /// Reads the tenant's general settings and then the email settings in a second call for the
        /// sender address.
        /// </summary>
        private async Task<EmailTemplateSettingsDTO> getLifecycleManagementTemplateSettings(Guid tenantId)
        {
            var generalSettings = await _settingsService.GetSettings(tenantId);

            return new EmailTemplateSettingsDTO
            {
                CustomSubject = generalSettings.InactiveContentSettings.EmailSettings.CustomSubject,
                SendFrom = await getSendFrom(tenantId)
            };
        }

        /// <summary>
        /// The subject comes from the permissions review settings, while the sender comes from the
        /// tenant's email settings.
        /// </summary>
        private async Task<EmailTemplateSettingsDTO> getPermissionsReviewTemplateSettings(Guid tenantId)
        {
            var settings = await _settingsService.GetPermissionsReviewSettings(tenantId);

            return new EmailTemplateSettingsDTO
            {
                CustomSubject = settings.EmailSettings.CustomSubject,
                SendFrom = await getSendFrom(tenantId)
            };
        }

        /// <summary>
        /// Exchange mode takes the Exchange sender address; every other mode falls back to the SMTP
        /// sender address.
        /// </summary>
        private async Task<string> getSendFrom(Guid tenantId)
        {
            var emailSettings = await _settingsService.GetEmailSettings(tenantId);

            return emailSettings.SelectedEmailMode == EmailModeEnum.Exchange
                ? emailSettings.ExchangeSettings.SentFrom
                : emailSettings.SmtpSettings.SentFrom;
        }

        /// <summary>
        /// Uses cached settings, unlike the settings lookup above, and renders a sample new-task
        /// email for a security group.
        /// </summary>
        private async Task<string> generateLifecycleManagementPreviewTemplate(Guid tenantId)
        {
            var settings = await _settingsService.GetCachedSettings(tenantId);

            var inactiveContentActionsEnum = settings.InactiveContentSettings.AutomationSettings.SupportedActions;

            var dueDatePeriodInDays = settings.InactiveContentSettings.AutomationSettings.DueDatePeriod;

            // The sample activity date of 90 days ago matches the 90 passed to the template data
            // below, so the preview shows a consistent inactivity span.
            var sharePointLastActivity = DateTime.Now.AddDays(-90);

            var customizationOptions = new SiteOwnerInactiveContentEmailCustomizationOptions
            {
                CustomMessage = settings.InactiveContentSettings.EmailSettings?.CustomMessage,
                LogoUrl = settings.EmailSettings.LogoUrl
            };

            // The display names are literal brace placeholders, so the preview shows where real
            // names will be inserted.
            var extendedTasks = new ExtendedInactiveContentTaskEntry
            {
                ResourceType = SiteTypeEnum.SecurityGroup,
                SharePointLastActivity = sharePointLastActivity,
                AssignedToUserDisplayName = "{userDisplayName}",
                ResourceDisplayName = "{groupName}"
            };

            // The current local time is passed as the reference date, with the tenant's actions,
            // due period and custom subject, the subject being null when email settings are
            // absent.
            var templateData = SiteOwnerInactiveContentService.GetSiteOwnerInactiveContentTemplateData(extendedTasks,
                90, inactiveContentActionsEnum, dueDatePeriodInDays, InactiveContentEmailTemplateTypeEnum.NewTaskCreatedTemplate, 
                DateTime.Now, customizationOptions, settings.InactiveContentSettings.EmailSettings?.CustomSubject);

            var template = new SiteOwnerInactiveContentTemplate(templateData);

            return template.PreviewTemplate(_emailTemplateProvider);
        }

        /// <summary>
        /// Renders a sample review email with fixed counts (1 site, 2 groups, 3 teams, 4 OneDrives)
        /// and the tenant's banner, logo and message.
        /// </summary>
        private async Task<string> generatePermissionsReviewPreviewTemplate(Guid tenantId)
        {
            var settings = await _settingsService.GetPermissionsReviewSettings(tenantId);

            var emailSettings = settings.EmailSettings;

            // The review date is set in UTC, while the lifecycle preview uses local time.
            var model = new SiteOwnerPermissionsReviewTemplateData
            {
                ReviewDate = DateTime.UtcNow,
                UserDisplayName = "Site Owner",
                SitesCount = 1,
                GroupsCount = 2,
                TeamsCount = 3,
                OneDrivesCount = 4,
                CustomizationOptions = new SiteOwnerPermissionsReviewEmailCustomizationOptions
                {
                    BannerUrl = emailSettings.BannerUrl,
                    CustomMessage = emailSettings.CustomMessage,
                    LogoUrl = emailSettings.LogoUrl
                }
            };

            var template = new SiteOwnerPermissionsReviewTemplate(model);

            return template.PreviewTemplate(_emailTemplateProvider);
        }
    }
}
