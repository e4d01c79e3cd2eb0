/*
 * Describes one row of the alert history grid. Each property either becomes a column through its
 * column-definition attribute or holds data that a column or an icon formatter reads. The Scope,
 * PerformedBy and ResolvedBy link columns name a sibling id property by string, so each display
 * text must be filled together with its id. The [TypeScript] and nullable markers shape the
 * generated client type. The tail properties meet the SharePoint object, site and user icon
 * formatter contracts.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts {

    [TypeScript]
    public class AlertsHistoryGridViewModel : GridRowData, ISpObjectIconFormatter, ISiteIconFormatter, IUserIconFormatter {
        /// <summary>
        /// Carries no column attribute, so it identifies the row without appearing as a grid
        /// column.
        /// </summary>
        public Guid AlertHistoryId { get; set; }

        [IconOnlyColumnDefinition(HeaderText = "Alert", Position = 1, Width = 250, MinWidth = 250)]
        public override string Name { get; set; }

        public AlertTypeEnum AlertType { get; set; }

        public AlertScopeEnum AlertScope { get; set; }

        public int AlertInstanceId { get; set; }

        /// <summary>
        /// The link reads ScopeDatabaseId and ScopeEntityType by name, so the dialog it opens
        /// depends on the entity type. Renaming either property without updating these strings
        /// breaks the link.
        /// </summary>
        [DrillToLinkedColumnDefinition("ScopeDatabaseId", "ScopeEntityType", LinkTargetTypeEnum.Dialog,
            HasIcon = true, MinWidth = 350)]
        public string Scope { get; set; }

        [TypeScriptIsNullable]
        public int? ScopeDatabaseId { get; set; }

        public EntityTypeEnum ScopeEntityType { get; set; }

        /// <summary>
        /// The link target type is fixed to User, and only PerformedById supplies which user.
        /// </summary>
        [DrillToLinkedColumnDefinition("PerformedById", EntityTypeEnum.User, LinkTargetTypeEnum.Dialog, HasIcon = false, MinWidth = 300)]
        public string PerformedBy { get; set; }

        [TypeScriptIsNullable]
        public int? PerformedById { get; set; }

        [DateColumnDefinition(Width = 200, MinWidth = 200)]
        public DateTime PerformedOn { get; set; }

        /// <summary>
        /// Derived from Status on every read, so callers set Status rather than this text.
        /// </summary>
        [AlertHistoryStatusColumnDefinition(HeaderText = "Status", Width = 110, MinWidth = 110)]
        public virtual string StatusDisplayName => Status.GetDescription();

        public AlertStatusEnum Status { get; set; }

        /// <summary>
        /// Hidden by default, like ResolvedOn. Both are usually empty until the alert is resolved,
        /// and the id is nullable for that case.
        /// </summary>
        [DrillToLinkedColumnDefinition("ResolvedById", EntityTypeEnum.User, LinkTargetTypeEnum.Dialog, HasIcon = false, IsVisibleByDefault = false, MinWidth = 150)]
        public string ResolvedBy { get; set; }

        [TypeScriptIsNullable]
        public int? ResolvedById { get; set; }

        [DateColumnDefinition(IsVisibleByDefault = false, Width = 200, MinWidth = 200)]
        public DateTime? ResolvedOn { get; set; }

        [ColumnChooserColumnDefinition(Width = 200, MinWidth = 200)]
        public string Comment { get; set; }

        [BoolColumnDefinition(HeaderText = "Email Sent", IsVisibleByDefault = false, Width = 100, MinWidth = 100)]
        public bool IsEmailSent { get; set; }

        /// <summary>
        /// The getter always returns the same text, so the column attribute renders it per row.
        /// IsPrintable = false keeps it out of printed output.
        /// </summary>
        [AlertViewHistoryDetailsColumnDefinition(IsPrintable = false, Position = 101, Width = 110, MinWidth = 110)]
        public string Details {
            get => "View Details";
        }

        #region ISpObjectIconFormatter Members

        // required properties for icons formatter - start:

        public SiteTypeEnum SiteType { get; set; }

        [TypeScriptIsNullable]
        public SharePointObjectTypeEnum? SharePointObjectType { get; set; }

        [TypeScriptIsNullable]
        public SharePointListTemplateTypeEnum? ListTemplateType { get; set; }

        public bool IsRootWeb { get; set; }
        public bool IsUnique { get; set; }

        // required properties for icons formatter - end.

        #endregion ISpObjectIconFormatter Members

        #region IUserIconFormatter Members

        // required properties for icons formatter - start:

        public bool IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        /// <summary>
        /// Get-only and fixed to Group, so the user icon formatter treats every row as a group
        /// whatever the other user flags hold.
        /// </summary>
        public PrincipalTypeEnum PrincipalType { get; } = PrincipalTypeEnum.Group;

        // required properties for icons formatter - end.

        #endregion IUserIconFormatter Members
    }
}
