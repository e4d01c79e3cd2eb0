/*
 * Holds one row of a Microsoft 365 group membership grid, built on the base user model. Name
 * drills to the member's Principal page through the inherited DatabaseId, and Role is a display
 * text derived from RoleType. The address fields are optional column-chooser columns and are
 * marked nullable for the generated TypeScript type.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Utilities.Attributes.ObjectValidationAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using TypeScriptGenerationAttribute = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    /// <summary>
    /// M365 (Unified) membership information.
    /// </summary>
    [TypeScriptGenerationAttribute.TypeScript]
    public class UnifiedGroupMembershipViewModel : BaseUserViewModel
    {
        /// <summary>
        /// Uses DatabaseId as the Principal id, so the row's own database id must be the member's
        /// principal id.
        /// </summary>
        [DrillToLinkedColumnDefinition(idFieldName: nameof(DatabaseId), entityType: EntityTypeEnum.Principal, linkTargetType: LinkTargetTypeEnum.NewPage, HeaderText = "Display Name", Position = 1, MinWidth = 250)]
        public override string Name { get; set; }

        /// <summary>
        /// Overridden only to attach email column settings at position 3, hidden by default.
        /// </summary>
        [EmailColumnDefinition(IsVisibleByDefault = false, Position = 3, MinWidth = 350)]
        public override string Email { get; set; }

        /// <summary>
        /// Recomputed from RoleType on every read. It only changes when RoleType is set.
        /// </summary>
        [ColumnDefinition(Position = 4, Width = 150, MinWidth = 150)]
        public string Role => RoleType.GetDescription();

        /// <summary>
        /// Carries no column attribute. The grid shows it through Role.
        /// </summary>
        public UnifiedGroupMemberTypeEnum RoleType { get; set; }

        /// <summary>
        /// Nullable. A member who has never logged in leaves this null.
        /// </summary>
        [TypeScriptIsNullable]
        [DateColumnDefinition(Position = 5, HeaderText = "Last Logged In", Width = 170, MinWidth = 170)]
        public DateTime? LastLoggedIn { get; set; }

        [TypeScriptIsNullable]
        [ColumnChooserColumnDefinition(Width = 200)]
        public string Department { get; set; }

        /// <summary>
        /// Here State is a string meaning state or province, unlike the SiteStateEnum State on the
        /// site and group rows.
        /// </summary>
        [TypeScriptIsNullable]
        [ColumnChooserColumnDefinition(HeaderText = "State or Province", MinWidth = 170)]
        public string State { get; set; }

        [TypeScriptIsNullable]
        [ColumnChooserColumnDefinition(MinWidth = 170)]
        public string City { get; set; }

        /// <summary>
        /// Same column-chooser attribute as Department, State and City, written with a qualified
        /// name.
        /// </summary>
        [TypeScriptIsNullable]
        [Reports.Attributes.ColumnDefinitionAttributes.ColumnChooserColumnDefinition(HeaderText = "Country or Region", MinWidth = 170)]
        public string Country { get; set; }
    }
}
