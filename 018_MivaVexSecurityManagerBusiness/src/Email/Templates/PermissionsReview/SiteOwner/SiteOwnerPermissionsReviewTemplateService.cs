/*
 * Sends the "review started" email to each owner who received permissions-review tasks. It reads
 * the tenant's review settings and email settings once, then builds one shared customisation
 * object and one subject. It walks the created tasks, keyed by task, and turns each owner's
 * per-site-type counts into a template and an email request. The requests are collected first and
 * handed to the email sender in a single SendEmailsAsync call.
 */
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.PermissionsReview;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner.Models;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Base.DTO.Email;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner
{
    public class SiteOwnerPermissionsReviewTemplateService: ISiteOwnerPermissionsReviewTemplateService
    {
        private readonly ISettingsService _settingsService;

        public SiteOwnerPermissionsReviewTemplateService(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public async Task SendPermissionsReviewStartedMail(int tenantId, Guid tenantGuid, DateTime reviewDueDate, PermissionsReviewTaskCreationResult createdTasks, IEmailSender emailSender)
        {
            var permissionsReviewSettings = await _settingsService.GetPermissionsReviewSettings(tenantId);
            var tenantEmailSettings = await _settingsService.GetEmailSettings(tenantId);

            var customizationOptions = new SiteOwnerPermissionsReviewEmailCustomizationOptions
            {
                CustomMessage = permissionsReviewSettings.EmailSettings.CustomMessage,
                BannerUrl = permissionsReviewSettings.EmailSettings.BannerUrl,
                LogoUrl = tenantEmailSettings.LogoUrl
            };

            var customSubject = permissionsReviewSettings.EmailSettings.CustomSubject;
            // A null or empty custom subject falls back to the default text.
            var subject = !string.IsNullOrEmpty(customSubject) ? customSubject : "Microsoft 365 Access Review";

            var requests = new List<EmailRequestDTO>();

            foreach (var permissionsReviewTasks in createdTasks.PermissionsReviewsByTask)
            {
                // The first entry supplies the email and display name for the whole task. First
                // throws if a task's list is empty.
                var originalPermissionsReview = permissionsReviewTasks.Value.First();
                var email = originalPermissionsReview.Email;
                // A task whose owner has no email produces no request and is skipped silently.
                if (string.IsNullOrEmpty(email))
                {
                    continue;
                }
                // ToDictionary throws on a repeated key, so each SiteType may appear at most once
                // per task. For example, entries {Team: 3, Site: 5} give TeamsCount 3, SitesCount
                // 5, and 0 for groups and OneDrives.
                var counts = permissionsReviewTasks.Value.ToDictionary(x => x.SiteType, x => x.Count);
                // Only the Team, Group, Site and OneDrive keys are read; counts under any other
                // site type do not appear in the email.
                var templateData = new SiteOwnerPermissionsReviewTemplateData
                {

                    UserDisplayName = originalPermissionsReview.DisplayName,
                    ReviewDate = reviewDueDate.ToLocalTime(),
                    ReviewNowLink = EmailHelper.CreateLinkToPoint(tenantGuid.ToString(), "tasks", "1", $"{permissionsReviewTasks.Key}"),
                    TeamsCount = counts.TryGetValue(SiteTypeEnum.Team, out int teamsCount) ? teamsCount : 0,
                    GroupsCount = counts.TryGetValue(SiteTypeEnum.Group, out int groupsCount) ? groupsCount : 0,
                    SitesCount = counts.TryGetValue(SiteTypeEnum.Site, out int sitesCount) ? sitesCount : 0,
                    OneDrivesCount = counts.TryGetValue(SiteTypeEnum.OneDrive, out int oneDrivesCount) ? oneDrivesCount : 0,
                    CustomizationOptions = customizationOptions
                };

                var template = new SiteOwnerPermissionsReviewTemplate(templateData);
                var message = new MessageDataDTO(email, subject, template);
                // Each request is stamped with the current UTC time and normal priority, while the
                // review date shown is converted to local time.
                var request = new EmailRequestDTO(tenantId, message, DateTime.UtcNow, EmailPriorityEnum.Normal);
                requests.Add(request);
            }

            // This runs even when every task was skipped, passing an empty list.
            await emailSender.SendEmailsAsync(requests);
        }
    }
}
