/*
 * Builds the data and the queued email request for a message telling a site owner that an item has
 * gone inactive. GetSiteOwnerInactiveContentTemplateData derives the subject, the opening
 * paragraph, the icon, the type label, one details link and three action links from a task.
 * GetEmailRequest then wraps that data in a SiteOwnerInactiveContentTemplate addressed to the
 * owner. The private helpers are switches keyed on the template type or the item's site type, and
 * they return null or a fallback icon for values they do not list.
 */
using System;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner.Models;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Business.Utilities;

namespace MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner
{
	public class SiteOwnerInactiveContentService
	{
		/// <summary>
		/// Call this first and pass its result to GetEmailRequest, which reads SiteOwnerEmail and
		/// EmailTitle from it. A non-empty customSubject replaces only the generated title; every
		/// other field is still computed.
		/// </summary>
		public static SiteOwnerInactiveContentTemplateData GetSiteOwnerInactiveContentTemplateData(ExtendedInactiveContentTaskEntry inactiveContentTask, int inactiveContentThreshold
      ,InactiveContentActionsEnum supportedActions, int remindOwnersPeriod, InactiveContentEmailTemplateTypeEnum templateType, DateTime pointInstallationDate, SiteOwnerInactiveContentEmailCustomizationOptions customizationOptions, string customSubject)
		{
			// This is the base link to the task page for this site. The four links below append a
			// query string starting with "?", which assumes the base link has none.
			var inactiveContentDetailsLink = EmailHelper.CreateLinkToPoint(inactiveContentTask.TenantGuid.ToString(), "tasks", ((int)TaskCategoryEnum.OldSite).ToString(), inactiveContentTask.TaskId.ToString(),  "site", inactiveContentTask.SiteId.ToString());
			// Counts whole days since the last recorded activity. When it yields no value, the
			// paragraph uses the installation-date wording instead of a day count.
			int? countOfInactiveDays = DateTimeUtils.GetDaysSinceDate(inactiveContentTask.LastActivity);
			// The label is computed once and used both inside the paragraph and as
			// InactiveItemType, so the two always match.
			string inactiveItemTypeLable = generateInactiveItemTypeLabel(inactiveContentTask.ResourceType);

			// The due date and the installation date are converted to local time and short-date
			// text before the helpers see them, because the helpers treat them as plain strings.
			// The action links differ from the details link only by actionType, which is the
			// integer value of the matching flag. For example, supportedActions of Keep|Delete
			// sets only HideArchiveAction to true.
			var siteOwnerInactiveContentTemplateData = new SiteOwnerInactiveContentTemplateData
			{
				EmailTitle = string.IsNullOrEmpty(customSubject) ? generateEmailTitleByType(templateType, inactiveContentTask.ResourceDisplayName, inactiveContentTask.DueDate.ToLocalTime().ToShortDateString()) : customSubject,
				FirstParagraph = generateEmailFirstParagraphByType(templateType, inactiveItemTypeLable, inactiveContentThreshold,
								countOfInactiveDays, inactiveContentTask.DueDate.ToLocalTime().ToShortDateString(), remindOwnersPeriod, pointInstallationDate.ToLocalTime().ToShortDateString()),
				SiteOwnerEmail = inactiveContentTask.AssignedToUserEmail,
				SiteOwnerDisplayName = inactiveContentTask.AssignedToUserDisplayName,
				InactiveItemType = inactiveItemTypeLable,
				InactiveItemName = inactiveContentTask.ResourceDisplayName,
				InactiveResourceIconURL = getSiteIconURLBySiteType(inactiveContentTask.ResourceType),
				InactiveContentThreshold = inactiveContentThreshold,
				InactiveContentDetailsLink = inactiveContentDetailsLink + "?email=true",
				KeepActionLink = inactiveContentDetailsLink + $"?email=true&actionType={(int)InactiveContentActionsEnum.Keep}",
				ArchiveActionLink = inactiveContentDetailsLink + $"?email=true&actionType={(int)InactiveContentActionsEnum.Archive}",
				DeleteActionLink = inactiveContentDetailsLink + $"?email=true&actionType={(int)InactiveContentActionsEnum.Delete}",
				HideKeepAction = !supportedActions.HasFlag(InactiveContentActionsEnum.Keep),
				HideArchiveAction = !supportedActions.Has(InactiveContentActionsEnum.Archive),
				HideDeleteAction = !supportedActions.Has(InactiveContentActionsEnum.Delete),
			 CustomizationOptions = customizationOptions
			};

			return siteOwnerInactiveContentTemplateData;
		}

		/// <summary>
		/// The message goes to SiteOwnerEmail with EmailTitle as its subject. It is stamped with
		/// the current UTC time and normal priority.
		/// </summary>
		public static EmailRequestDTO GetEmailRequest(int tenantId, SiteOwnerInactiveContentTemplateData templateData)
		{
			var inactiveContentTemplate = new SiteOwnerInactiveContentTemplate(templateData);
			var emailMessage = new Base.DTO.Email.MessageDataDTO(templateData.SiteOwnerEmail, templateData.EmailTitle, inactiveContentTemplate);

			var emailRequest = new EmailRequestDTO(tenantId, emailMessage, DateTime.UtcNow, EmailPriorityEnum.Normal);
			return emailRequest;
		}

		/// <summary>
		/// Maps the item's site type to an icon URL for the email.
		/// </summary>
		private static string getSiteIconURLBySiteType(SiteTypeEnum siteType)
		{
			switch (siteType)
			{
				case SiteTypeEnum.Site:
					return AppLinks.SITES_ICON_URL;
				case SiteTypeEnum.OneDrive:
					return AppLinks.ONEDRIVE_ICON_URL;
				case SiteTypeEnum.Group:
					return AppLinks.GROUPS_ICON_URL;

				case SiteTypeEnum.Team:
					return AppLinks.TEAMS_ICON_URL;
			}

			// Any type not listed above, such as Planner or Channel, falls back to the groups
			// icon.
			return AppLinks.GROUPS_ICON_URL;
		}

		/// <summary>
		/// Returns null for any template type other than the three listed, so EmailTitle stays null
		/// unless a custom subject was given.
		/// </summary>
		private static string generateEmailTitleByType(InactiveContentEmailTemplateTypeEnum emailTemplateType, string inactiveItemName, string dueDate)
		{
			switch (emailTemplateType)
			{
				case InactiveContentEmailTemplateTypeEnum.NewTaskCreatedTemplate:
					return $"{inactiveItemName} is inactive";
				case InactiveContentEmailTemplateTypeEnum.FirstReminderTemplate:
					return $"Reminder: {inactiveItemName} is inactive - due {EmailHelper.NonbreakingString(dueDate)}";
				case InactiveContentEmailTemplateTypeEnum.LastReminderTemplate:
					return $"{inactiveItemName} is inactive - due today";
			}

			return null;
		}

		/// <summary>
		/// Returns HTML with &lt;b&gt; tags, which the template inserts without encoding.
		/// workDaysToTakeAction receives remindOwnersPeriod from the caller.
		/// </summary>
		private static string generateEmailFirstParagraphByType(InactiveContentEmailTemplateTypeEnum emailTemplateType, string inactiveItemTypeLabel, int inactiveContentThreshold, int? countOfInactiveDays, string dueDate, int workDaysToTakeAction, string pointInstallationDate)
		{
			// True only when a day count exists and is below the threshold. For example, with a
			// threshold of 90: 95 days gives false, 10 days gives true, and no count gives false.
			bool hadActivityAfterTaskWasCreated()
			{
				if (!countOfInactiveDays.HasValue)
					return false;

				return countOfInactiveDays.Value < inactiveContentThreshold;
			}

			string activityText;
			// For example, 95 days with the label "site" gives "The following <b>site</b> has been
			// <b>inactive for 95 days </b> and requires your attention".
			if (countOfInactiveDays.HasValue)
				activityText = $"The following <b>{inactiveItemTypeLabel}</b> has been <b>inactive for {countOfInactiveDays} days </b> and requires your attention";
			else
				activityText = $"The following <b>{inactiveItemTypeLabel}</b> has been inactive since MivaVex Point started monitoring your environment on <b>{EmailHelper.NonbreakingString(pointInstallationDate)}</b> and requires your attention";

			switch (emailTemplateType)
			{
				case InactiveContentEmailTemplateTypeEnum.NewTaskCreatedTemplate:
					return $"{activityText}. As an owner, you have <b>{workDaysToTakeAction} work days</b>  to decide what to do with it.";
				case InactiveContentEmailTemplateTypeEnum.FirstReminderTemplate:
				{
					// Only the first reminder swaps in the generic wording, and only when the
					// count is under the threshold, so a small count is not quoted as the inactive
					// period.
					if (hadActivityAfterTaskWasCreated())
						activityText = $"This is a reminder that the following <b>{inactiveItemTypeLabel}</b> is inactive and requires your attention";

					return $"{activityText}. As an owner, you get to decide what to do with it. This task is due <b>{EmailHelper.NonbreakingString(dueDate)}</b>.";
				}
				case InactiveContentEmailTemplateTypeEnum.LastReminderTemplate:
					return $"{activityText}. <b>Today</b> is the last day for you to decide what to do with it.";
			}

			// Unlisted template types return null here, so FirstParagraph becomes null.
			return null;
		}

		/// <summary>
		/// Planner shares the "group" label with Group. Any other type returns null, which
		/// interpolates as empty text inside the paragraph's &lt;b&gt;&lt;/b&gt;.
		/// </summary>
		private static string generateInactiveItemTypeLabel(SiteTypeEnum inactiveItemType)
		{
			switch (inactiveItemType)
			{
				case SiteTypeEnum.Site:
					return "site";
				case SiteTypeEnum.Group:
				case SiteTypeEnum.Planner:
					return "group";
				case SiteTypeEnum.OneDrive:
					return "OneDrive";
				case SiteTypeEnum.Channel:
					 return "channel";
				case SiteTypeEnum.Team:
					 return "team";
				case SiteTypeEnum.Yammer:
					 return "Yammer";
			}
			return null;
		}
	}
}
