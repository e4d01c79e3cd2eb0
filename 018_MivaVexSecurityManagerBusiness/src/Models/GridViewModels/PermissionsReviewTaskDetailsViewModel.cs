/*
 * Describes one site row in a permissions review task: the site to review, its reviewers, status,
 * completion details, comment and applied policy. Status is stored as an enum and shown as its
 * description text. The status column attribute also names DateCompleted and CompletedByUser,
 * which tie the completion details to the status cell. SiteName, Reviewers and IsGovernanceView
 * are virtual, so derived rows can change them.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;
using System.Collections.Generic;

using TypeScript = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript.TypeScript]
    public class PermissionsReviewTaskDetailsViewModel :
        GridRowData,
        ISiteIconFormatter,
        ISitePermissionsReviewTaskStatusFormatter
    {
        /// <summary>
        /// Overridden only to keep Name out of JSON output; SiteName carries the visible title
        /// column.
        /// </summary>
        [JsonIgnore]
        public override string Name { get; set; }

        public int SiteId { get; set; }

        /// <summary>
        /// The drill link reads its id from SiteId but targets the SitePermissionsReview entity
        /// type rather than Site.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(SiteId), EntityTypeEnum.SitePermissionsReview, LinkTargetTypeEnum.DetailsView, HeaderText = "Sites to Review", Position = 1)]
        public virtual string SiteName { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public PermissionsReviewerUserViewModel CompletedByUser { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public DateTime? DateCompleted { get; set; }

        [UsersListColumnDefinition(HeaderText = "Reviewer(s)", Position = 3, MinWidth = 100, IsListColumn = true, HasListCustomTooltip = true)]
        public virtual List<PermissionsReviewerUserViewModel> Reviewers { get; set; }

        /// <summary>
        /// Read-only text recomputed from Status on each read, so set Status instead.
        /// </summary>
        [SitePermissionsReviewTaskStatusColumnDefinition(nameof(DateCompleted), nameof(CompletedByUser), Position = 4, HeaderText = "Status")]
        public string StatusText => Status.GetDescription();

        public TaskStatusEnum Status { get; set; }

        public string SiteUrl { get; set; }

        /// <summary>
        /// Recomputed from SiteUrl on every read, and left out of printed output.
        /// </summary>
        [ExternalLinkColumnDefinition(nameof(SiteUrl), HeaderText = "URL", IsPrintable = false, Position = 2, MinWidth = 100)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(SiteUrl);

        [ColumnDefinition()]
        public string Comment { get; set; }

        /// <summary>
        /// Fixed at false here; subclasses can override it.
        /// </summary>
        public virtual bool IsGovernanceView => false;

        public override EntityTypeEnum EntityType => EntityTypeEnum.SitePermissionsReviewTask;

        [ColumnDefinition(HeaderText = "Policy Name", Position = 5)]
        public string AppliedPolicyName { get; set; }
    }
}
