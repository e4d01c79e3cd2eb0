/*
 * Row model for a group details grid, combining display columns with state, lifecycle and review
 * data about the group's connected site. The connected site appears twice at position 3: as an
 * export-only plain string and as a non-printable drill link keyed by ConnectedSiteDatabaseId.
 * Per-workload activity and the keep-until date are hidden from JSON and TypeScript; only the
 * combined ActivityType derived from them is exposed.
 */
using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using ColumnDefinitionAttributes = MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript]
    public class GroupDetailsGridViewModel : GridRowData
    {
        public override string Name { get; set; }

        [ColumnDefinitionAttributes.EmailColumnDefinition(Position = 2)]
        public string Email { get; set; }

        [ExportOnlyColumnDefinition(Position = 3, HeaderText= "Connected Site", HasIcon = false)]
        public string ConnectedSite { get; set; }

        [DrillToLinkedColumnDefinition(nameof(ConnectedSiteDatabaseId), EntityTypeEnum.Site, LinkTargetTypeEnum.Internal, IsPrintable = false, Position = 3, HeaderText = "Connected Site", HasIcon = false)]
        public string ConnectedSiteCollectionTitle { get; set; }

        public int? ConnectedSiteDatabaseId { get; set; }

        [ColumnDefinition(Position = 4)]
        public string Privacy { get; set; }

        [DateColumnDefinition(IsVisibleByDefault = false, Position = 8)]
        public DateTime? CreatedOn { get; set; }

        /// <summary>
        /// Alias of ConnectedSite, so the external link column can name SiteUrl as its target.
        /// RelativeSiteUrl shortens the same value through UrlUtilities.GetRelativeUrl.
        /// </summary>
        public string SiteUrl => ConnectedSite;

        [ExternalLinkColumnDefinition(nameof(SiteUrl), IsPrintable = false, HeaderText = "Site URL")]
        public string RelativeSiteUrl => UrlUtilities.GetRelativeUrl(SiteUrl);

        public bool IsCurrentUserOwner { get; set; }

        public SiteStateEnum State { get; set; }

        [JsonIgnore]
        [TypeScriptIgnore]
        public ActivityDateTime SharePointLastActivity { get; set; }

        [JsonIgnore]
        [TypeScriptIgnore]
        public ActivityDateTime ExchangeLastActivity { get; set; }

        [JsonIgnore]
        [TypeScriptIgnore]
        public ActivityDateTime YammerLastActivity { get; set; }

        [JsonIgnore]
        [TypeScriptIgnore]
        public ActivityDateTime TeamsLastActivity { get; set; }

        [JsonIgnore]
        [TypeScriptIgnore]
        public DateTime? KeepUntilDate { get; set; }

        /// <summary>
        /// Computed on every read. The IsActive flags of the SharePoint, Exchange, Yammer and Teams
        /// activities are combined by BoolUtils.Any and passed with KeepUntilDate to
        /// ActivityUtils.GetActivityTypeEnumValue. Newtonsoft serializes public getters unless they
        /// are ignored, so this value reaches JSON while its four activity inputs and KeepUntilDate
        /// do not.
        /// </summary>
        public ActivityTypeEnum ActivityType => ActivityUtils.GetActivityTypeEnumValue(
            BoolUtils.Any(SharePointLastActivity.IsActive, ExchangeLastActivity.IsActive, YammerLastActivity.IsActive, TeamsLastActivity.IsActive),
            KeepUntilDate);

        public DateTime? ArchivedOn { get; set; }
        public UserBasicViewModel ArchivedBy { get; set; }
        public DateTime? DeletedOn { get; set; }
        public UserBasicViewModel DeletedBy { get; set; }

        /// <summary>
        /// Nullable in TypeScript, so clients must handle a row with no review actions.
        /// </summary>
        [TypeScriptIsNullable]
        public IEnumerable<string> PermissionsReviewActions { get; set; }
    }
}
