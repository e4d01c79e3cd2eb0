/*
 * Describes one row of the alerting overview grid: each alert policy's name, type, scope object,
 * site, creator, recipients and modification details. Display strings such as Object, Site,
 * CreatedBy and LastModifiedBy are paired with id properties, which their column attributes name
 * through nameof, so a text cell can link to a details view. RelativeUrl and Actions are
 * recomputed from other members on each read. The row implements three icon-formatter interfaces
 * and carries properties such as SiteType, PrincipalType and SharePointObjectType that have no
 * column attribute of their own.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Utilities;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;

using TypeScript = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript.TypeScript]
    public class AlertPolicyOverviewGridViewModel :
        GridRowData,
        ISpObjectIconFormatter,
        ISiteIconFormatter,
        IUserIconFormatter
    {

        [IconOnlyColumnDefinition(HeaderText = "Alert", Position = 1, GroupIndex = 0)]
        public override string Name { get; set; }

        public AlertTypeEnum AlertType { get; set; }

        public AlertScopeEnum AlertScope { get; set; }

        /// <summary>
        /// The link takes its target id from ScopeDatabaseId and its entity type from
        /// ScopeEntityType, both named through nameof. The scope object can therefore be of any
        /// entity type, unlike Site and CreatedBy, whose attributes fix one type.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(ScopeDatabaseId), nameof(ScopeEntityType), LinkTargetTypeEnum.DetailsView, HasIcon = true)]
        public string Object { get; set; }

        [ColumnDefinition(IsVisibleByDefault = false)]
        public string Scope { get; set; }

        public int ScopeDatabaseId { get; set; }

        public EntityTypeEnum ScopeEntityType { get; set; }

        [DrillToLinkedColumnDefinition(nameof(SiteId), EntityTypeEnum.Site, LinkTargetTypeEnum.DetailsView, IsVisibleByDefault = false, HasIcon = false)]
        public string Site { get; set; }

        public int SiteId { get; set; }

        /// <summary>
        /// Has no setter, so each read recomputes it from Url through UrlUtilities and Url is the
        /// only field to set. The attribute names Url as the link's target.
        /// </summary>
        [ExternalLinkColumnDefinition(nameof(Url), HeaderText = "URL", IsVisibleByDefault = false)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        public string Url { get; set; }

        [DrillToLinkedColumnDefinition(nameof(CreatedById), EntityTypeEnum.User, LinkTargetTypeEnum.DetailsView, IsVisibleByDefault = false, HasIcon = false)]
        public string CreatedBy { get; set; }

        public int CreatedById { get; set; }

        [DateColumnDefinition(IsVisibleByDefault = false)]
        public DateTime CreatedOn { get; set; }

        [TypeScript.TypeScriptIsNullable]
        [DateColumnDefinition()]
        public DateTime? LastTriggered { get; set; }

        [ColumnDefinition(HasListCustomTooltip = true)]
        public string Recipients { get; set; }

        [EmailColumnDefinition(MinWidth = 200, HasListCustomTooltip = true)]
        public string CustomRecipients { get; set; }

        [DrillToLinkedColumnDefinition(nameof(LastModifiedById), EntityTypeEnum.User, LinkTargetTypeEnum.DetailsView, HasIcon = false)]
        public string LastModifiedBy { get; set; }

        /// <summary>
        /// Nullable, unlike CreatedById, so a row may carry no modifier id.
        /// </summary>
        [TypeScript.TypeScriptIsNullable]
        public int? LastModifiedById { get; set; }

        [TypeScript.TypeScriptIsNullable]
        [DateColumnDefinition()]
        public DateTime? LastModifiedOn { get; set; }

        /// <summary>
        /// Built again on every read by passing the whole row and the alerting overview report type
        /// to ActionsHelper, so it reflects the row's current property values.
        /// </summary>
        public override List<string> Actions => ActionsHelper.GetActions(this, ReportTypeEnum.AlertingOverview);

        /// <summary>
        /// Newtonsoft skips this property, so it is never written to the row's JSON output.
        /// </summary>
        [JsonIgnore]
        public string Email { get; set; }


        public SiteTypeEnum SiteType { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public SharePointObjectTypeEnum? SharePointObjectType { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public SharePointListTemplateTypeEnum? ListTemplateType { get; set; }

        public bool IsRootWeb { get; set; }

        public bool IsUnique { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }

        public bool IsExternalUser { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }
    }

}
