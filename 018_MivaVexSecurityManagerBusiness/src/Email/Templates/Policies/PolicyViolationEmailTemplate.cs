/*
 * Renders the shared HTML body for policy violation emails. It loads
 * PolicyViolationEmailTemplate.html through the provider and replaces each placeholder with a
 * value from the data object, building the task link and choosing the resource icon along the way.
 * Only ResolverDisplayName and ResourceName are HTML-encoded here; summary, details and
 * consequence are inserted as given, so callers must pass ready markup.
 */
using System;
using System.Net;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;

namespace MivaVex.SecurityManager.Business.Email.Templates.Policies
{
    public class PolicyViolationEmailTemplate : BaseEmailTemplate
    {
        public override string TemplateName => "PolicyViolationEmailTemplate.html";

        public PolicyViolationEmailTemplateData Data { get; set; }

        public PolicyViolationEmailTemplate(PolicyViolationEmailTemplateData data)
        {
            Data = data;
        }

        protected override string templateToString(IEmailTemplateProvider templateProvider)
        {
            var str = GetTemplateTextFromFile(templateProvider);

            // CustomizationOptions must not be null, because its LogoUrl is read unconditionally.
            // A null or empty URL sets hideLogo to True.
            str = str.Replace("{logoUrl}", Data.CustomizationOptions.LogoUrl);
            str = str.Replace("{hideLogo}", string.IsNullOrEmpty(Data.CustomizationOptions.LogoUrl).ToString());
            str = str.Replace("{userDisplayName}", WebUtility.HtmlEncode(Data.ResolverDisplayName));
            str = str.Replace("{resourceIconURL}", getResourceIcon());
            str = str.Replace("{resourceName}", WebUtility.HtmlEncode(Data.ResourceName));

            // The link path is the tenant Guid, "tasks", the task category number for the policy
            // type, the task id, "policy-violation" and the violation id. A mail with no task puts
            // 0 in the task slot.
            var policyActionLink = EmailHelper.CreateLinkToPoint($"{Data.TenantId}", "tasks", $"{(int)PolicyTypeEnumExtensions.GetTaskCategory(Data.PolicyType)}", $"{Data.TaskId}", "policy-violation", $"{Data.PolicyViolationId}");
            str = str.Replace("{actionLink}", policyActionLink);
            str = str.Replace("{actionText}", Data.ActionButtonText);
            // Hide flags are written as "True" or "False", so a null or empty button text hides
            // the action button.
            str = str.Replace("{hideActionButton}", string.IsNullOrEmpty(Data.ActionButtonText).ToString());
            str = str.Replace("{policySubLink}", Data.PolicyType.ToString());
            // {policySubLink} gets the enum member name, while {policyName} gets its description
            // text.
            str = str.Replace("{policyName}", Data.PolicyType.GetDescription());
            str = str.Replace("{violationSummary}", Data.ViolationSummary);
            str = str.Replace("{violationDetailDescription}", Data.ViolationDetailsDescription);
            str = str.Replace("{violationConsequence}", Data.ViolationConsequence);
            str = str.Replace("{hideConsequence}", string.IsNullOrEmpty(Data.ViolationConsequence).ToString());
            
            return str.ToString();
        }

        /// <summary>
        /// Site resources get the Teams or Groups icon depending on SiteType; any other resource
        /// type gets the user icon.
        /// </summary>
        private string getResourceIcon()
        {
            if (Data.ResourceType == PolicyResourceTypeEnum.Site)
            {
                return !Data.SiteType.IsTeam() ? AppLinks.GROUPS_ICON_URL : AppLinks.TEAMS_ICON_URL;
            }

            return AppLinks.USER_ICON_URL;
        }
    }

    public class PolicyViolationEmailTemplateData
    {
        public Guid TenantId { get; set; }
        public int PolicyViolationId { get; set; }
        public int TaskId { get; set; }
        public PolicyTypeEnum PolicyType { get; set; }
        public string ResourceName { get; set; }
        public PolicyResourceTypeEnum ResourceType { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public string ResolverDisplayName { get; set; }
        public string ViolationSummary { get; set; }
        public string ViolationDetailsDescription { get; set; }
        public string ViolationConsequence { get; set; }
        public string ActionButtonText { get; set; }
        public PolicyViolationEmailCustomizationOptions CustomizationOptions { get; set; }
        public PolicyEmailTypeEnum EmailType { get; set; }
        public DateTime? DueDate { get; set; }
    }
}
