/*
 * Same action-overview row as the plain permissions-review variant, except that SiteName and
 * RelativeUrl become grid columns instead of being hidden from JSON. Only ActionScope stays out of
 * serialization.
 */
using System;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Actions
{
    public class PermissionsReviewGovernanceActionOverviewViewModel : ActionOverviewViewModel
    {
        /// <summary>
        /// SiteName is column 1. It is tied to SiteId and the Site entity with a modal link target,
        /// and it is groupable and shown with an icon.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(SiteId), EntityTypeEnum.Site, Base.Enums.LinkTargetTypeEnum.Modal,
            HeaderText = "Name", Position = 1, HasIcon = true, Width = 200, IsGroupable = true)]
        public override string SiteName { get; set; }
        
        /// <summary>
        /// Column 2 is linked through SiteUrl and left out of printing. Its text is the relative
        /// form of that same URL.
        /// </summary>
        [ExternalLinkColumnDefinition(nameof(SiteUrl), HeaderText = "URL", IsPrintable = false, Position = 2, MinWidth = 100)]
        public override string RelativeUrl => UrlUtilities.GetRelativeUrl(SiteUrl);
        
        /// <summary>
        /// Null whenever Scope is null, because of the null-conditional call.
        /// </summary>
        [JsonIgnore]
        public override string ActionScope => Scope?.GetDescription();
    }
}
