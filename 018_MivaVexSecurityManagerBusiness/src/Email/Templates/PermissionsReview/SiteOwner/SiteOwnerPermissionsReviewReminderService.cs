/*
 * Sends permissions-review reminder emails to site owners who still have pending tasks in a
 * review. Both public entry points load the tenant's branding and custom subject.
 * sendReminderEmailsToSiteOwners then builds one template-data object per owner from the review's
 * task details and sends all the messages in a single batch call. The manual path creates its own
 * database email sender and afterwards records who sent the reminder and when. The automatic path
 * uses the caller's sender and records nothing.
 */
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Interfaces.PermissionsReview;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner.Models;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner
{
	public class SiteOwnerPermissionsReviewReminderService : ISiteOwnerPermissionsReviewReminderService
	{
		#region Constructor

		private readonly ITaskService _taskService;
		private readonly IEmailSenderFactory _emailSenderFactory;
		/// <summary>
		/// This repository is used only by the manual path, to record the reminder-sent flag.
		/// </summary>
		private readonly ITaskRepository _taskRepository;
		private readonly ISettingsService _settingsService;

		public SiteOwnerPermissionsReviewReminderService(ITaskService taskService, IEmailSenderFactory emailSenderFactory, ITaskRepository taskRepository, ISettingsService settingsService)
		{
			_taskService = taskService;
			_emailSenderFactory = emailSenderFactory;
			_taskRepository = taskRepository;
			_settingsService = settingsService;
		}

		#endregion

		/// <summary>
		/// The flag is written only after sending completes. If loading settings, building the data
		/// or sending throws, no flag is recorded.
		/// </summary>
		public async Task SendManualRemindersToSiteOwners(PermissionsReviewDto pendingReview, int manualReminderSentByPrincipalId, DateTime reminderSentDateTimeTimeUtc)
		{
			IEmailSender emailSender = _emailSenderFactory.CreateDatabaseEmailSender(pendingReview.TenantGuid);

			(SiteOwnerPermissionsReviewEmailCustomizationOptions customizationOptions, string customSubject) = await getCustomizationOptions(pendingReview.TenantId);
			await sendReminderEmailsToSiteOwners(pendingReview, emailSender, customizationOptions, customSubject);

			await _taskRepository.SetSiteOwnersPermissionReviewManualReminderSentFlag(pendingReview.TenantId, pendingReview.Id, manualReminderSentByPrincipalId, reminderSentDateTimeTimeUtc);
		}

		/// <summary>
		/// Uses the sender the caller supplies and sets no reminder-sent flag, unlike the manual
		/// path.
		/// </summary>
		public async Task SendAutomaticRemindersToSiteOwners(PermissionsReviewDto pendingReview, IEmailSender emailSender)
		{
			(SiteOwnerPermissionsReviewEmailCustomizationOptions customizationOptions, string customSubject) = await getCustomizationOptions(pendingReview.TenantId);

			await sendReminderEmailsToSiteOwners(pendingReview, emailSender, customizationOptions, customSubject);
		}

		/// <summary>
		/// The banner, custom message and subject come from the tenant's permissions-review
		/// settings, and the logo from its general email settings. The subject is returned
		/// separately because it becomes the message title, not a template field.
		/// </summary>
		private async Task<(SiteOwnerPermissionsReviewEmailCustomizationOptions customizationOptions, string customSubject)> getCustomizationOptions(int tenantId)
		{
			var permissionsReviewSettings = await _settingsService.GetPermissionsReviewSettings(tenantId);
			var emailSettings = await _settingsService.GetEmailSettings(tenantId);

			SiteOwnerPermissionsReviewEmailCustomizationOptions customizationOptions = new SiteOwnerPermissionsReviewEmailCustomizationOptions
			{
				BannerUrl = permissionsReviewSettings.EmailSettings.BannerUrl,
				CustomMessage = permissionsReviewSettings.EmailSettings.CustomMessage,
				LogoUrl = emailSettings.LogoUrl
			};

			string customSubject = permissionsReviewSettings.EmailSettings.CustomSubject;

			return (customizationOptions, customSubject);
		}

		/// <summary>
		/// Produces one entry per qualifying owner. For example, if owner A has three pending tasks
		/// (two sites and one OneDrive), A gets one entry with SitesCount 2 and OneDrivesCount 1.
		/// </summary>
		private static async Task<List<SiteOwnerPermissionsReviewReminderTemplateData>> generateSiteOwnerReminderTemplateData(PermissionsReviewDto permissionsReviewDto, ITaskService taskService, SiteOwnerPermissionsReviewEmailCustomizationOptions customizationOptions)
		{
			var permissionsReviewDetails = await taskService.GetPermissionsReviewDetailsAsync(permissionsReviewDto.Id);

			var siteOwnerReminderTemplateData = new List<SiteOwnerPermissionsReviewReminderTemplateData>();

			// Keeps only pending tasks assigned to a non-deleted user who has an email, then
			// groups them by user id. Owners with nothing pending get no entry and no email.
			var siteOwnersWithPendingReviews = permissionsReviewDetails.Where(z => z.AssignedToUserId.HasValue && !string.IsNullOrEmpty(z.AssignedToUserEmail) && !z.AssignedToUserIsDeleted && z.Status == Base.Enums.Tasks.TaskStatusEnum.Pending).GroupBy(t => t.AssignedToUserId).ToList();
			foreach (var siteOwner in siteOwnersWithPendingReviews)
			{
				// The name and email come from the owner's first task. Every task in the group
				// carries the same user id.
				var groupByFirstSiteInfo = siteOwner.First();
				// Key cannot be null here because the filter required AssignedToUserId.HasValue.
				int siteOwnerId = siteOwner.Key.Value;
				// Searches the owner's filtered group, so the link points at one of the
				// owner's pending tasks in this review.
				int? taskId = siteOwner.First(t => t.PermissionsReviewId == permissionsReviewDto.Id && t.AssignedToUserId == siteOwnerId).TaskId;

				// ReviewDate is converted to local time here, which sets its Kind to Local. Later
				// ToLocalTime calls on it therefore return it unchanged.
				var templateData = new SiteOwnerPermissionsReviewReminderTemplateData
				{
					ReviewDate = permissionsReviewDto.DueDate.ToLocalTime(),
					ReviewNowLink = EmailHelper.CreateLinkToPoint(permissionsReviewDto.TenantGuid.ToString(), "tasks", ((int)Base.Enums.Tasks.TaskCategoryEnum.PermissionsReview).ToString(), taskId.ToString()),
					SiteOwnerId = siteOwnerId,
					SiteOwnerEmail = groupByFirstSiteInfo.AssignedToUserEmail,
					SiteOwnerName = groupByFirstSiteInfo.AssignedToUserDisplayName,
					CustomizationOptions = customizationOptions
				};

				// Each task adds one to every count whose test its site type passes. The group
				// holds only pending tasks, so every one of them is counted.
				siteOwner.ForEach(p =>
				{
					if (p.Status != Base.Enums.Tasks.TaskStatusEnum.Pending)
						return;
					templateData.SitesCount += p.SiteType == Base.Enums.SiteTypeEnum.Site ? 1 : 0;
					templateData.TeamsCount += p.SiteType.IsTeam() ? 1 : 0;
					templateData.GroupsCount += p.SiteType.IsGroup() ? 1 : 0;
					templateData.OneDrivesCount += p.SiteType == Base.Enums.SiteTypeEnum.OneDrive ? 1 : 0;
				});

				siteOwnerReminderTemplateData.Add(templateData);
			}

			return siteOwnerReminderTemplateData;
		}

		/// <summary>
		/// Makes one SendEmailsAsync call even when no owner qualifies, passing an empty list in
		/// that case.
		/// </summary>
		private async Task sendReminderEmailsToSiteOwners(PermissionsReviewDto pendingReview, IEmailSender emailSender, SiteOwnerPermissionsReviewEmailCustomizationOptions customizationOptions, string customSubject)
		{
			var siteOwnerReminderTemplateData = await generateSiteOwnerReminderTemplateData(pendingReview, _taskService, customizationOptions);

			var emailRequests = new List<EmailRequestDTO>();
			foreach (var templateData in siteOwnerReminderTemplateData)
			{
				var emailTemplate = new SiteOwnerPermissionsReviewReminderTemplate(templateData);
				// Without a custom subject, the title carries the review's due date in short-date
				// form.
				string emailTitle = string.IsNullOrEmpty(customSubject) ? $"Reminder: Microsoft 365 Access Review due on {templateData.ReviewDate.ToLocalTime().ToShortDateString()}" : customSubject;
				var emailMessage = new Base.DTO.Email.MessageDataDTO(templateData.SiteOwnerEmail, emailTitle, emailTemplate);

				var emailRequest = new EmailRequestDTO(pendingReview.TenantId, emailMessage, DateTime.UtcNow, Base.Enums.EmailPriorityEnum.Normal);
				emailRequests.Add(emailRequest);
			}

			await emailSender.SendEmailsAsync(emailRequests);
		}
	}
}
