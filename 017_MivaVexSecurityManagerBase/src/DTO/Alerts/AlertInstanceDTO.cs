/*
 * Configured alert instances as sent to clients: a tenant-wide base plus site, SharePoint object
 * and user variants. Each level overrides ScopeName to name what the alert watches, and that name
 * is kept out of JSON output.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;

namespace MivaVex.SecurityManager.Base.DTO.Alerts
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class AlertInstanceDTO
    {
        public int Id { get; set; }
        public int TenantId { get; set; }
        public AlertTypeEnum Type { get; set; }
        public virtual AlertScopeEnum Scope { get; set; }
        public int CreatedById { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOnUTC { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public int? LastModifiedById { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public string LastModifiedBy { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public DateTime? LastModifiedOnUTC { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public DateTime? LastTriggeredUTC { get; set; }
        public bool IsEnabled { get; set; }
        public AlertMailingUserTypeEnum AlertMailingUserTypeFlag { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public AlertAdditionalConfiguration AdditionalConfiguration { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public AlertMailThrottleConfiguration MailThrottleConfiguration { get; set; }

        /// <summary>
        /// Tenant-wide alerts show a fixed label, and subclasses replace it with the site, object
        /// or user name. JsonIgnore leaves it out of serialized JSON.
        /// </summary>
        [JsonIgnore]
        public virtual string ScopeName => "Tenant wide";
    }

    [TypeScriptGenerationAttribute.TypeScript]
    public class SiteAlertInstanceDTO : AlertInstanceDTO
    {
        public int SiteId { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public Guid? SiteGuid { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public Guid? GroupGuid { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public string TeamGuid { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public string SiteName { get; set; }
        public string SiteUrl { get; set; }

        /// <summary>
        /// Site-scoped alerts are labelled by the site name.
        /// </summary>
        [JsonIgnore]
        public override string ScopeName => SiteName;
    }

    [TypeScriptGenerationAttribute.TypeScript]
    public class SpObjectAlertInstanceDTO : SiteAlertInstanceDTO
    {
        public int SpObjectId { get; set; }
        public string SpObjectName { get; set; }
        public Guid SPGuid { get; set; }
        public Enums.SPO.SharePointObjectTypeEnum SPObjectType { get; set; }
        public string SpObjectUrl { get; set; }
        /// <summary>
        /// Removes every occurrence of SiteUrl from SpObjectUrl, trims the slashes at both ends and
        /// unescapes the rest. For example, SiteUrl "/sites/a" and SpObjectUrl
        /// "/sites/a/Shared%20Documents/" give "Shared Documents". Both URLs must be set: a null
        /// SpObjectUrl, or a null or empty SiteUrl, throws. The property has no JsonIgnore, so
        /// serialization evaluates it too.
        /// </summary>
        public string RelativeUrl => Uri.UnescapeDataString(SpObjectUrl.Replace(SiteUrl, "").Trim(new[] { '/' }));
        public Enums.SPO.SharePointListTemplateTypeEnum? ListTemplateType { get; set; }

        [JsonIgnore]
        public override string ScopeName => SpObjectName;
    }

    [TypeScriptGenerationAttribute.TypeScript]
    public class UserAlertInstanceDTO : AlertInstanceDTO
    {
        public int UserId { get; set; }
        public string UserDisplayName { get; set; }
        public string UserName { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public bool? IsSignInEnabled { get; set; }
        public bool IsDeleted { get; set; }
        public string Email { get; set; }


        /// <summary>
        /// User-scoped alerts are labelled by the user's display name.
        /// </summary>
        [JsonIgnore]
        public override string ScopeName => UserDisplayName;
    }
}
