/*
 * Details of one site in a permissions review: name, type, admins, task recipients, creation and
 * last activity dates, sharing capability, URLs, the last review's time, comment and reviewer,
 * description, privacy and template.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.CustomModels
{
    [TypeScript]
    public class PermissionsReviewSiteDetailsViewModel
    {
        public string SiteName { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public IEnumerable<PermissionsReviewerUserViewModel> SiteAdmins { get; set; }
        public IEnumerable<PermissionsReviewerUserViewModel> TaskRecipients { get; set; }
        [TypeScriptIsNullable]
        public DateTime? SiteCreatedOn { get; set; }
        [TypeScriptIsNullable]
        public ExternalSharingCapabilityEnum? ExternalSharingCapability { get; set; }
        /// <summary>
        /// A null capability short-circuits the null-conditional call, and the ?? turns the result
        /// into an empty string. Otherwise the enum's description is used, so the client always
        /// gets a string.
        /// </summary>
        public string SharingPolicy => ExternalSharingCapability?.GetDescription() ?? "";
        /// <summary>
        /// Url and RelativeUrl are set independently; RelativeUrl is not derived from Url here.
        /// </summary>
        public string Url { get; set; }
        public string RelativeUrl { get; set; }
        [TypeScriptIsNullable]
        public DateTime? LastActivity { get; set; }
        [TypeScriptIsNullable]
        public DateTime? LastReviewTime { get; set; }
        [TypeScriptIsNullable]
        public string LastReviewComment { get; set; }
        [TypeScriptIsNullable]
        public string LastReviewedBy { get; set; }
        [TypeScriptIsNullable]
        public string Description { get; set; }
        [TypeScriptIsNullable]
        public string Privacy { get; set; }
        [TypeScriptIsNullable]
        public string SiteTemplate { get; set; }
    }
}
