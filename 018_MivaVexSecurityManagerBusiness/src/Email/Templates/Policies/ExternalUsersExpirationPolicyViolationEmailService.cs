/*
 * Builds queued email requests for the guest-user expiration policy, each addressed to the
 * resolver of a policy violation task. Created and reminder emails share one builder; they differ
 * only in the email type passed in and in where the resolver details and automatic action are read
 * from. The completed email is assembled separately, with an outcome description and no summary or
 * consequence text. Each request wraps a PolicyViolationEmailTemplate in a MessageDataDTO and
 * records the tenant's database id and the request time.
 */
using System;
using System.Web;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;

namespace MivaVex.SecurityManager.Business.Email.Templates.Policies
{
	public static class ExternalUsersExpirationPolicyViolationEmailService
	{
		public static EmailRequestDTO GenerateCreatedEmail(TenantInfo tenantInfo,
			CreatedPolicyViolationResolverTaskResult task, string externalUserName,
			ExternalUsersExpirationPolicyOptions policyOptions, DateTime requestDateTime,  PolicyViolationEmailCustomizationOptions customizationOptions)
		{
			// The automatic action comes from the policy options passed in, and it decides whether
			// the deletion warning appears.
			return generateBaseEmailInternal(tenantInfo, task.EmailAddress, task.DisplayName, externalUserName, policyOptions.AutomaticActionIfNotResolved, task.PolicyViolationId, task.TaskId, task.DueDate, requestDateTime, customizationOptions, PolicyEmailTypeEnum.Create);
		}

		public static EmailRequestDTO GenerateReminderEmail(TenantInfo tenantInfo, PolicyViolationInfo policyViolation,
			PolicyViolationResolverInfo resolver, string externalUserName, DateTime requestDateTime, PolicyViolationEmailCustomizationOptions customizationOptions)
		{
			// Here the automatic action is read from the options stored on the violation itself
			// rather than from a separate argument.
			return generateBaseEmailInternal(tenantInfo, resolver.Email, resolver.DisplayName, externalUserName, policyViolation.PolicyOptions.AutomaticActionIfNotResolved, resolver.PolicyViolationId, resolver.TaskId, resolver.DueDate, requestDateTime, customizationOptions, PolicyEmailTypeEnum.Remind);
		}

		/// <summary>
		/// Reports the outcome to the resolver. When isUserDeleted is true the description says
		/// access is removed; when false it says renewed. The subject matches the created and
		/// reminder emails.
		/// </summary>
		public static EmailRequestDTO GenerateCompletedEmail(TenantInfo tenantInfo, PolicyViolationResolverInfo resolver, string externalUserName, bool isUserDeleted, DateTime requestDateTime, PolicyViolationEmailCustomizationOptions customizationOptions)
		{
			string emailSubject = "Renew Access for Guest User " + externalUserName;
			var emailTemplateData = new PolicyViolationEmailTemplateData
															{
																 TenantId = tenantInfo.TenantId,
																 ResolverDisplayName = resolver.DisplayName,
																 PolicyType = PolicyTypeEnum.ExternalUsersExpiration,
																 ViolationDetailsDescription = "Access for the following guest user is " + (isUserDeleted ? "removed" : "renewed") + ".",
																 ActionButtonText = "View Details",
																 PolicyViolationId = resolver.PolicyViolationId,
																 TaskId = resolver.TaskId,
																 ResourceType = PolicyResourceTypeEnum.User,
																 ResourceName = externalUserName,
																 CustomizationOptions = customizationOptions,
																 EmailType = PolicyEmailTypeEnum.Completed,
																 DueDate = resolver.DueDate
																};
			var emailTemplate = new PolicyViolationEmailTemplate(emailTemplateData);
			var messageData = new Base.DTO.Email.MessageDataDTO()
												{
													SendTo = resolver.Email,
													Subject = emailSubject,
													EmailTemplate = emailTemplate
												};

			// The request carries the tenant's DatabaseId, while the template data above carries
			// TenantId; the two come from different TenantInfo properties.
			return new EmailRequestDTO
						 {
							 TenantId = tenantInfo.DatabaseId,
							 DateRequested = requestDateTime,
							 MessageData = messageData
						 };
		}

		private static EmailRequestDTO generateBaseEmailInternal(TenantInfo tenantInfo, string resolverEmail, string resolverDisplayName,
			string externalUserName, PolicyAutomaticActionTypeEnum automaticAction, int policyViolationId, int taskId, DateTime dueDate, DateTime requestDateTime, PolicyViolationEmailCustomizationOptions customizationOptions, PolicyEmailTypeEnum emailType)
		{
			string emailSubject = "Renew Access for Guest User " + externalUserName;

			// The summary formats the due date with ToShortDateString, so its form follows the
			// current culture. The consequence is filled only for the Delete action, where it
			// warns that the guest's account will be deleted; for any other action it is an empty
			// string. The user name is HTML-encoded in that sentence because the sentence carries
			// its own bold markup.
			var emailTemplateData = new PolicyViolationEmailTemplateData
																{
																	TenantId = tenantInfo.TenantId,
																	ResolverDisplayName = resolverDisplayName,
																	PolicyType = PolicyTypeEnum.ExternalUsersExpiration,
																	ViolationDetailsDescription = "Access for the following guest user needs to be renewed.",
																	ViolationSummary = $"It is your company policy that guest users' access should be validated periodically. Decide " +
																	$"whether to renew or revoke this guest user's access by {dueDate.ToShortDateString()}.",
																	ViolationConsequence = automaticAction == PolicyAutomaticActionTypeEnum.Delete
																		? $"If you do not resolve this task by the due date, {HttpUtility.HtmlEncode(externalUserName)}'s account <b>will be deleted</b>."
																		: "",
																	ActionButtonText = "Resolve",
																	PolicyViolationId = policyViolationId,
																	TaskId = taskId,
																	ResourceType = PolicyResourceTypeEnum.User,
																	ResourceName = externalUserName,
																	CustomizationOptions = customizationOptions,
                                  EmailType = emailType,
                                  DueDate = dueDate
                                };

			var emailTemplate = new PolicyViolationEmailTemplate(emailTemplateData);
			var messageData = new Base.DTO.Email.MessageDataDTO()
												{
													SendTo = resolverEmail,
													Subject = emailSubject,
													EmailTemplate = emailTemplate
												};

			// As in the completed email, the request is stamped with the caller's requestDateTime
			// rather than the current time.
			return new EmailRequestDTO
						 {
							 TenantId = tenantInfo.DatabaseId,
							 DateRequested = requestDateTime,
							 MessageData = messageData
						 };
		}
	}
}
