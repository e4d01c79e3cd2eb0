/*
 * Describes one row of a grid of performed actions: each public property is either a column, set
 * up by its column-definition attribute (header, position, width, default visibility), or per-row
 * data. Several columns are computed on read rather than stored. The Action text comes from Type,
 * the Scope text from the optional Scope, and the URL text from SiteUrl, so setting those inputs
 * is what fills the columns. EntityType is fixed to Action for every row, and DetailsId is kept
 * out of JSON output.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Actions
{
    [TypeScript]
    public class ActionOverviewViewModel : GridRowData,
        ISiteIconFormatter, IUserIconFormatter, IActionTypeFormatter
    {
        #region PROPERTIES

        [TypeScriptIsNullable]
        public string SiteUrl;

        [NotificationActionColumnDefinition(Position = 1, Width = 205, HeaderText = "Action")]
        public override string Name
        {
            get
            {
                // Name overrides the base property with a getter only, so the Action column is
                // rebuilt from Type on every read and changes as soon as Type is set.
                return Type.GetDescription();
            }
        }

        public ProgressJobTypeEnum Type { get; set; }

        [ActionDetailsColumnDefinition(HeaderText = "Details", Position = 101)]
        public string Details
        {
            get
            {
                return string.Empty;
            }
        }

        [ActionErrorColumnDefinition(Position = 102, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public string Error { get; set; }

        [DateColumnDefinition(HeaderText = "Performed On", Position = 4, Width = 150)]
        public DateTime ExecutionStartTime { get; set; }

        [TypeScriptIsNullable]
        [DateColumnDefinition(IsVisibleByDefault = false)]
        public DateTime? ExecutionEndTime { get; set; }

        [TypeScriptIsNullable]
        [ColumnChooserColumnDefinition(Position = 5, Width = 150, HeaderText = "Scope")]
        public virtual string ActionScope
        {
            get
            {
                // The null-conditional call means an action whose Scope has no value yields null
                // here rather than a description, so the Scope column stays nullable.
                return Scope?.GetDescription();
            }
        }

        [TypeScriptIsNullable]
        public UserActionScopeEnum? Scope { get; set; }

        public override EntityTypeEnum EntityType
        {
            get { return EntityTypeEnum.Action; }
        }

        public int TenantDatabaseId { get; set; }

        public ProgressActionStateEnum State { get; set; }

        [TypeScriptIsNullable]
        public string DetailsJson { get; set; }

        /// <summary>
        /// JsonIgnore keeps DetailsId out of Newtonsoft JSON output, while DetailsJson and
        /// InitialDetailsJson are still serialized with the row.
        /// </summary>
        [JsonIgnore]
        public int DetailsId { get; set; }

        [TypeScriptIsNullable]
        public string InitialDetailsJson { get; set; }

        /// <summary>
        /// The link column names SiteId through nameof, so renaming SiteId keeps the reference in
        /// step. The column starts hidden because IsVisibleByDefault is false.
        /// </summary>
        [TypeScriptIsNullable]
        [DrillToLinkedColumnDefinition(nameof(SiteId), EntityTypeEnum.Group,
            LinkTargetTypeEnum.Drilldown, HeaderText = "Name", HasIcon = true, Width = 200,
            IsVisibleByDefault = false)]
        public virtual string SiteName { get; set; }

        [TypeScriptIsNullable]
        public SiteTypeEnum SiteType { get; set; }

        [TypeScriptIsNullable]
        public int? SiteId { get; set; }

        /// <summary>
        /// The shown value is derived from SiteUrl, which the link attribute also names through
        /// nameof. The column is not printable and uses HTML as its printable export format.
        /// </summary>
        [TypeScriptIsNullable]
        [ExternalLinkColumnDefinition(nameof(SiteUrl), HeaderText = "URL", IsPrintable = false,
            MinWidth = 100, IsVisibleByDefault = false,
            PrintableFormatType = ExportFormatTypeEnum.Html)]
        public virtual string RelativeUrl
        {
            get
            {
                return UrlUtilities.GetRelativeUrl(SiteUrl);
            }
        }

        public int PrincipalId { get; set; }

        /// <summary>
        /// Sits at Position 3, between the Action column (1) and Performed On (4), with Scope after
        /// it at 5; it links to the principal named by PrincipalId.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(PrincipalId), EntityTypeEnum.Principal,
          LinkTargetTypeEnum.Drilldown, HeaderText = "Performed By", Position = 3,
          HasIcon = true, Width = 200)]
        public virtual string PrincipalName { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        #endregion
    }
}
