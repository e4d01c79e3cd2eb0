/*
 * Builds outgoing email requests for two owner-related policies: Groups or Teams with no owners,
 * and Groups whose owner count is below a minimum or above a maximum. Each public method maps its
 * inputs onto a PolicyViolationEmailTemplateData, wraps that in a PolicyViolationEmailTemplate and
 * returns an EmailRequestDTO addressed to one recipient. In each class, created and reminder mails
 * share a private builder, while completed and automatic-owner mails build their own data. The
 * summary and details fields are HTML fragments that the template inserts as given.
 */
using System;
using System.Net;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Business.Email.Templates.Policies
{
    /// <summary>
    /// Holds no state, so each call builds a fresh template and request from its arguments alone.
    /// </summary>
    public static class OrphanedGroupsAndTeamsPolicyViolationEmailService
    {
        /// <summary>
        /// Sent to the resolver once an orphaned Team or Group is compliant again. The date shown
        /// is the utcTime argument in the current culture's short date format, not a stored
        /// completion date.
        /// </summary>
        public static EmailRequestDTO GenerateCompletedEmail(TenantInfo tenantInfo, PolicyViolationInfo policyViolationInfo, PolicyViolationResolverInfo resolver, SiteInfoBase siteInfo,
           DateTime utcTime, PolicyViolationEmailCustomizationOptions customizationOptions)
        {
            var subject = $"Policy Violation Resolved for {siteInfo.SiteName}";

            var template = new PolicyViolationEmailTemplate(new PolicyViolationEmailTemplateData
            {
                TenantId = tenantInfo.TenantId,
                PolicyType = policyViolationInfo.Type,
                PolicyViolationId = policyViolationInfo.Id,
                ActionButtonText = "View Details",
                ViolationSummary = $"The following Team/Group is now compliant with the <b>'{WebUtility.HtmlEncode(policyViolationInfo.PolicyOptions.PolicyName)}'</b> policy.",
                ViolationDetailsDescription = $"The policy violation was resolved by <b>{WebUtility.HtmlEncode(resolver.DisplayName)}</b> on <b>{utcTime.ToShortDateString()}</b>",
                SiteType = siteInfo.SiteType,
                ResourceType = PolicyResourceTypeEnum.Site,
                ResolverDisplayName = resolver.DisplayName,
                ResourceName = siteInfo.SiteName,
                TaskId = resolver.TaskId,
                CustomizationOptions = customizationOptions,
                EmailType = PolicyEmailTypeEnum.Completed,
                DueDate = resolver.DueDate
            });

            // The request carries the tenant's DatabaseId, while the template carries the tenant's
            // Guid, which the template uses to build its action link.
            return new EmailRequestDTO
            {
                TenantId = tenantInfo.DatabaseId,
                DateRequested = utcTime,
                MessageData = new MessageDataDTO
                {
                    SendTo = resolver.Email,
                    Subject = subject,
                    EmailTemplate = template
                }
            };
        }

        /// <summary>
        /// First notice for a new resolver task. Recipient, due date, task id and violation id come
        /// from the created task result, and the policy type is fixed to the orphaned Groups and
        /// Teams policy.
        /// </summary>
        public static EmailRequestDTO GenerateCreatedEmail(TenantInfo tenantInfo, CreatedPolicyViolationResolverTaskResult task, string groupName,
           SiteTypeEnum siteType, DateTime utcTime, OrphanedGroupsAndTeamsPolicyProcessTypeEnum processType,
           int currentStage, PolicyViolationEmailCustomizationOptions customizationOptions)
        {
            return generateBaseEmail(
                tenantInfo: tenantInfo,
                groupName: groupName,
                processType: processType,
                currentStage: currentStage,
                policyType: PolicyTypeEnum.OrphanedGroupsAndTeamsPolicy,
                policyViolationId: task.PolicyViolationId,
                dueDate: task.DueDate,
                siteType: siteType,
                displayName: task.DisplayName,
                taskId: task.TaskId,
                customizationOptions: customizationOptions,
                utcTime: utcTime, email: 
                task.EmailAddress, 
                emailType: PolicyEmailTypeEnum.Created
            );
        }

        /// <summary>
        /// Same text as the created notice but tagged as a reminder. The name, site type, due date
        /// and recipient come from the stored violation, resolver and site instead of a new task.
        /// </summary>
        public static EmailRequestDTO GenerateReminderEmail(TenantInfo tenantInfo, PolicyViolationInfo policyViolationInfo, PolicyViolationResolverInfo resolver, SiteInfoBase siteInfo,
           DateTime utcTime, OrphanedGroupsAndTeamsPolicyProcessTypeEnum processType,
           int currentStage, PolicyViolationEmailCustomizationOptions customizationOptions)
        {
            return generateBaseEmail(
                tenantInfo: tenantInfo,
                groupName: siteInfo.SiteName,
                processType: processType,
                currentStage: currentStage,
                policyType: policyViolationInfo.Type,
                policyViolationId: policyViolationInfo.Id,
                dueDate: resolver.DueDate,
                siteType: siteInfo.SiteType,
                displayName: resolver.DisplayName,
                taskId: resolver.TaskId,
                customizationOptions: customizationOptions,
                utcTime: utcTime, email: resolver.Email, 
                emailType: PolicyEmailTypeEnum.Reminder
            );
        }

        /// <summary>
        /// Shared builder for this policy's created and reminder mails. Only emailType and where
        /// each value comes from differ between its two callers.
        /// </summary>
        static internal EmailRequestDTO generateBaseEmail(TenantInfo tenantInfo, string groupName,
            OrphanedGroupsAndTeamsPolicyProcessTypeEnum processType,
            int currentStage, PolicyTypeEnum policyType, int policyViolationId, DateTime dueDate,
            SiteTypeEnum siteType, string displayName, int taskId, PolicyViolationEmailCustomizationOptions customizationOptions,
            DateTime utcTime, string email, PolicyEmailTypeEnum emailType)
        {
            // The subject uses groupName as given; the template body encodes the same name when it
            // fills the resource name.
            var subject = $"{groupName} has no owners";
            // Only the first stage of the ControlAndUserExpiration process asks the resolver to
            // suggest owners. Any other stage or process type asks them to assign, so stage 2 of
            // that process reads "please assign new owners".
            var ownerOrSuggest = processType == OrphanedGroupsAndTeamsPolicyProcessTypeEnum.ControlAndUserExpiration && currentStage == 1 ? "suggest" : "assign";
            var template = new PolicyViolationEmailTemplate(
                new PolicyViolationEmailTemplateData
                {
                    TenantId = tenantInfo.TenantId,
                    PolicyType = policyType,
                    PolicyViolationId = policyViolationId,
                    ActionButtonText = "Resolve",
                    ViolationSummary = $"The following Team/Group has no owners",
                    ViolationDetailsDescription = $"In order to stay compliant with your company policy, please {ownerOrSuggest} new owners. The due date for completing this task is <b>{dueDate.ToShortDateString()}</b>",
                    SiteType = siteType,
                    ResourceType = PolicyResourceTypeEnum.Site,
                    ResolverDisplayName = displayName,
                    ResourceName = groupName,
                    TaskId = taskId,
                    CustomizationOptions = customizationOptions,
                    EmailType = emailType,
                    DueDate = dueDate
                });

            return new EmailRequestDTO
            {
                TenantId = tenantInfo.DatabaseId,
                DateRequested = utcTime,
                MessageData = new MessageDataDTO
                {
                    SendTo = email,
                    Subject = subject,
                    EmailTemplate = template
                }
            };
        }

        /// <summary>
        /// Tells a manager they were made owner of a Group or Team with no active owners. No
        /// ActionButtonText is set, so the template hides its action button, and TaskId stays 0 in
        /// the link. The mail is tagged with the Completed email type.
        /// </summary>
        static public EmailRequestDTO GenerateAutomaticNewOwnerEmail(TenantInfo tenantInfo, string displayName, string email, string groupName, SiteTypeEnum siteType,
            DateTime utcTime, string previousOwner, int policyViolationId, PolicyViolationEmailCustomizationOptions customizationOptions)
        {
            var subject = $"You are assigned as an owner in {groupName}";

            var template = new PolicyViolationEmailTemplate(new PolicyViolationEmailTemplateData
            {
                TenantId = tenantInfo.TenantId,
                PolicyViolationId = policyViolationId,
                PolicyType = PolicyTypeEnum.OrphanedGroupsAndTeamsPolicy,
                ViolationSummary = $"<b>{WebUtility.HtmlEncode(groupName)}</b> no longer has any active owners. You have been automatically assigned as a new owner because you are the manager of the previous owner <b>{WebUtility.HtmlEncode(previousOwner)}</b>. Your company policy requires all teams to have an active owner.",
                ViolationDetailsDescription = $"Please review the purpose of {WebUtility.HtmlEncode(groupName)} and decide what to do with it: <ul><li>Keep it and assign new owners if necessary</li> <li>Archive or delete it.</li></ul>",
                SiteType = siteType,
                ResourceType = PolicyResourceTypeEnum.Site,
                ResolverDisplayName = displayName,
                ResourceName = groupName,
                CustomizationOptions = customizationOptions,
                EmailType = PolicyEmailTypeEnum.Completed
            });

            return new EmailRequestDTO
            {
                TenantId = tenantInfo.DatabaseId,
                DateRequested = utcTime,
                MessageData = new MessageDataDTO
                {
                    SendTo = email,
                    Subject = subject,
                    EmailTemplate = template
                }
            };
        }
    }

    /// <summary>
    /// Notices for the minimum and maximum owner-count policies. The policy type picks which
    /// wording applies, and the policy's automatic action picks the consequence text.
    /// </summary>
    public static class OwnershipPolicyViolationEmailService
    {

        /// <summary>
        /// The policy type comes from the stored violation rather than a parameter. Every named
        /// argument sits in its own position, which is what allows the final emailType to be passed
        /// positionally.
        /// </summary>
        public static EmailRequestDTO GenerateReminderEmail(TenantInfo tenantInfo, PolicyViolationInfo policyViolationInfo, GroupOwnersPolicyOptions policyOptions, PolicyViolationResolverInfo resolver, SiteInfoBase siteInfo,
            DateTime requestDateTime, PolicyViolationEmailCustomizationOptions customizationOptions)
        {
            return generateBaseEmailInternal(
                tenantInfo: tenantInfo, policyType: policyViolationInfo.Type,
                numberOfOwners: policyOptions.NumberOfOwners, actionType: policyOptions.AutomaticActionIfNotResolved, siteType: siteInfo.SiteType, groupName: siteInfo.SiteName,
                resolverName: resolver.DisplayName, resolverEmail: resolver.Email, dueDate: resolver.DueDate,
                policyViolationId: policyViolationInfo.Id, taskId: resolver.TaskId, requestDateTime: requestDateTime,
                customizationOptions: customizationOptions,
                PolicyEmailTypeEnum.Reminder
            );
        }

        /// <summary>
        /// First notice for a new resolver task. Group name and site type come from the violating
        /// group record, and the recipient comes from the task.
        /// </summary>
        public static EmailRequestDTO GenerateCreatedEmail(TenantInfo tenantInfo, CreatedPolicyViolationResolverTaskResult task, GroupThatViolatesOwnersCount groupInfo,
            GroupOwnersPolicyOptions policyOptions, PolicyTypeEnum policyType,
            DateTime requestDateTime, PolicyViolationEmailCustomizationOptions customizationOptions)
        {
            return generateBaseEmailInternal(
                tenantInfo: tenantInfo, policyType: policyType, numberOfOwners: policyOptions.NumberOfOwners,
                actionType: policyOptions.AutomaticActionIfNotResolved, siteType: groupInfo.SiteType, groupName: groupInfo.GroupName,
                resolverName: task.DisplayName, resolverEmail: task.EmailAddress, dueDate: task.DueDate, policyViolationId: task.PolicyViolationId,
                taskId: task.TaskId, requestDateTime: requestDateTime,
                customizationOptions: customizationOptions,
                PolicyEmailTypeEnum.Created
            );
        }

        /// <summary>
        /// Takes the group name and type from a SiteInfoBase rather than a
        /// GroupThatViolatesOwnersCount. Otherwise it builds the same mail as GenerateCreatedEmail,
        /// including the Created email type.
        /// </summary>
        public static EmailRequestDTO GenerateReassignEmail(TenantInfo tenantInfo, CreatedPolicyViolationResolverTaskResult task, SiteInfoBase groupInfo,
           GroupOwnersPolicyOptions policyOptions, PolicyTypeEnum policyType,
           DateTime requestDateTime, PolicyViolationEmailCustomizationOptions customizationOptions)
        {
            return generateBaseEmailInternal(
                tenantInfo: tenantInfo, policyType: policyType, numberOfOwners: policyOptions.NumberOfOwners,
                actionType: policyOptions.AutomaticActionIfNotResolved, siteType: groupInfo.SiteType, groupName: groupInfo.SiteName,
                resolverName: task.DisplayName, resolverEmail: task.EmailAddress, dueDate: task.DueDate, policyViolationId: task.PolicyViolationId,
                taskId: task.TaskId, requestDateTime: requestDateTime,
                customizationOptions: customizationOptions,
                PolicyEmailTypeEnum.Created
            );
        }

        /// <summary>
        /// Shared builder for this policy's created, reassign and reminder mails.
        /// </summary>
        static private EmailRequestDTO generateBaseEmailInternal(TenantInfo tenantInfo, PolicyTypeEnum policyType, int numberOfOwners,
            PolicyAutomaticActionTypeEnum actionType, SiteTypeEnum siteType, string groupName, string resolverName, string resolverEmail, DateTime dueDate, int policyViolationId,
            int taskId, DateTime requestDateTime, PolicyViolationEmailCustomizationOptions customizationOptions,
            PolicyEmailTypeEnum emailType)
        {
            // Any policy type other than GroupOwnersMaximumPolicy gets the minimum wording, so
            // subject, summary and details all branch on this one flag.
            var isMaximum = policyType == PolicyTypeEnum.GroupOwnersMaximumPolicy;
            // For example, a Group named Sales under a minimum of 2 owners gets the subject "Sales
            // needs to have a minimum of 2 owners".
            var subject = isMaximum ? $"{groupName} has exceeded the maximum number of owners" : $"{groupName} needs to have a minimum of {numberOfOwners} owners";

            var template = new PolicyViolationEmailTemplate(
               new PolicyViolationEmailTemplateData
               {
                   PolicyType = policyType,
                   ActionButtonText = "Resolve",
                   ViolationSummary = isMaximum ? $"The following Team/Group has exceeded <b>the maximum limit of {numberOfOwners} owners</b>." : $"The following Team/Group needs to have <b>a minimum of {numberOfOwners} owners</b>." ,
                   ViolationDetailsDescription = isMaximum ? $"In order to stay compliant with your company policy, make sure you do not have too many owners. The due date for completing this task is <b>{dueDate.ToShortDateString()}</b>." : $"In order to stay compliant with your company policy, please add a new owner or promote an existing member to an owner. The due date for completing this task is <b>{dueDate.ToShortDateString()}</b>.",
                   ViolationConsequence = actionType != PolicyAutomaticActionTypeEnum.TaskOnly ? $"If you do not resolve the task by the due date, { getConsequenceLabel(siteType, actionType) }" : "",
                   SiteType = siteType,
                   ResourceType = PolicyResourceTypeEnum.Site,
                   ResolverDisplayName = resolverName,
                   ResourceName = groupName,
                   TaskId = taskId,
                   PolicyViolationId = policyViolationId,
                   TenantId = tenantInfo.TenantId,
                   CustomizationOptions = customizationOptions,
                   EmailType = emailType,
                   DueDate = dueDate
               });

            return new EmailRequestDTO
            {
                TenantId = tenantInfo.DatabaseId,
                DateRequested = requestDateTime,
                MessageData = new MessageDataDTO
                {
                    SendTo = resolverEmail,
                    Subject = subject,
                    EmailTemplate = template
                }
            };
        }

        static public EmailRequestDTO GenerateCompletedEmail(TenantInfo tenantInfo, PolicyViolationInfo policyViolation, GroupOwnersPolicyOptions policyOptions, PolicyViolationResolverInfo resolver, SiteInfoBase siteInfo,
            DateTime requestDateTime, PolicyViolationEmailCustomizationOptions customizationOptions)
        {
            var subject = $"Policy Violation Resolved for {siteInfo.SiteName}";
            // Chooses the noun used in the summary, based on whether the site type counts as a
            // Team.
            var siteTypeEnum = siteInfo.SiteType.IsTeam() ? "Team" : "Group";

            // A null CompletedBy is taken to mean nobody resolved the task, so the text reports
            // the automatic action in the past tense. Otherwise it names who completed the task,
            // and a null CompletedOn leaves the date empty.
            var detailsDescriptionText = policyViolation.CompletedBy == null
                ? $"There was no response from the owners, so { getConsequencePastLabel(siteInfo.SiteType, policyOptions.AutomaticActionIfNotResolved) }."
                : $"The policy violation was resolved by {WebUtility.HtmlEncode(policyViolation.CompletedByDisplayName)} on {policyViolation.CompletedOn?.ToShortDateString()}.";

            var template = new PolicyViolationEmailTemplate(
               new PolicyViolationEmailTemplateData
               {
                   PolicyType = policyViolation.Type,
                   ActionButtonText = "View Details",
                   ViolationSummary = $"The following {siteTypeEnum} is now compliant with the '{WebUtility.HtmlEncode(policyOptions.PolicyName)}' policy",
                   ViolationDetailsDescription = detailsDescriptionText,
                   SiteType = siteInfo.SiteType,
                   ResourceType = PolicyResourceTypeEnum.Site,
                   ResourceName = siteInfo.SiteName,
                   ResolverDisplayName = resolver.DisplayName,
                   TaskId = resolver.TaskId,
                   PolicyViolationId = policyViolation.Id,
                   TenantId = tenantInfo.TenantId,
                   CustomizationOptions = customizationOptions,
                   EmailType = PolicyEmailTypeEnum.Completed,
                   DueDate = resolver.DueDate
               });

            return new EmailRequestDTO
            {
                TenantId = tenantInfo.DatabaseId,
                DateRequested = requestDateTime,
                MessageData = new MessageDataDTO
                {
                    Subject = subject,
                    SendTo = resolver.Email,
                    EmailTemplate = template
                }
            };
        }

        /// <summary>
        /// Future-tense ending for the consequence sentence of created, reassign and reminder
        /// mails. An action with no case returns an empty string, so the sentence stops after the
        /// comma.
        /// </summary>
        static private string getConsequenceLabel(SiteTypeEnum siteType, PolicyAutomaticActionTypeEnum action)
        {
            var type = siteType.IsTeam() ? "Team" : "Group";
            switch (action)
            {
                case PolicyAutomaticActionTypeEnum.TaskOnly:
                    return "nothing will happen";
                case PolicyAutomaticActionTypeEnum.TaskAndReassignTask:
                    return "it <b>will be reassigned to your manager</b>";
                case PolicyAutomaticActionTypeEnum.TaskAndSoftDelete:
                    return $"the {type} <b>will be deleted</b>";
                case PolicyAutomaticActionTypeEnum.TaskAndLock:
                    return $"the {type} <b>will be archived</b>";
                case PolicyAutomaticActionTypeEnum.TaskAndRemoveOwners:
                    return "owners <b>will be automatically removed</b> starting with users with oldest login date.";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Past-tense counterpart used by completed mails when nobody resolved the task. The caller
        /// adds the final period, and an unmatched action gives an empty clause.
        /// </summary>
        static private string getConsequencePastLabel(SiteTypeEnum siteType, PolicyAutomaticActionTypeEnum action)
        {
            var type = siteType.IsTeam() ? "Team" : "Group";
            switch (action)
            {
                case PolicyAutomaticActionTypeEnum.TaskOnly:
                    return $"the {type} was not changed";
                case PolicyAutomaticActionTypeEnum.TaskAndSoftDelete:
                    return $"the {type} was automatically deleted";
                case PolicyAutomaticActionTypeEnum.TaskAndLock:
                    return $"the {type} was automatically archived";
                case PolicyAutomaticActionTypeEnum.TaskAndRemoveOwners:
                    return "least recently logged in owners were removed";
                case PolicyAutomaticActionTypeEnum.TaskAndReassignTask:
                    return $"their tasks were reassigned";
                default:
                    return "";
            }
        }
    }
}
