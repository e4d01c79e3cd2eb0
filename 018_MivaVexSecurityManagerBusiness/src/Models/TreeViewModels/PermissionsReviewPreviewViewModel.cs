/*
 * Row model for a permissions review preview grid, where each row describes a group, site or
 * principal. Display text comes from the settable properties, and the column attributes set
 * header, width, position and default visibility for the columns. SignInStatus is computed from
 * SignInEnabled, so callers set only the nullable flag and never the status text.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    /// <summary>
    /// Implements the user and site icon formatter contracts, so the identity fields below
    /// (PrincipalType, SiteType, IsExternalUser, SignInEnabled, IsDeleted, ArtificialGroupType)
    /// must be filled for rows that render an icon.
    /// </summary>
    [TypeScript]
    public class PermissionsReviewPreviewViewModel : FlatTreeListData, IUserIconFormatter, ISiteIconFormatter
    {
        /// <summary>
        /// Group name.
        /// </summary>
        [DrillColumnDefinition(LinkTargetTypeEnum.SharePointObject, MinWidth = 200)]
        public override string Name { get; set; }

        /// <summary>
        /// Group site ID (Group ID since site doesn't exist).
        /// </summary>
        public Int32 SiteId { get; set; }
        /// <summary>
        /// Group Type.
        /// </summary>
        public SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// Group URL.
        /// </summary>
        [TypeScriptIsNullable]
        public String SiteUrl { get; set; }

        /// <summary>
        /// The column shows this relative text but links to the value of SiteUrl, named in the
        /// attribute. Here it is set directly rather than derived from SiteUrl, so both must be
        /// assigned. IsPrintable is false, so it is left out of printed output.
        /// </summary>
        [TypeScriptIsNullable]
        [ExternalLinkColumnDefinition("SiteUrl", HeaderText = "URL" , IsPrintable = false, Position = 2, MinWidth = 100)]
        public String RelativeUrl { get; set; }

        /// <summary>
        /// Free text shown as is; nothing in this class derives it from other fields.
        /// </summary>
        [TypeScriptIsNullable]
        [ColumnDefinition(HeaderText = "Sharing Settings", MinWidth = 230, Width = 230)]
        public String ExternalSharingState { get; set; }

        [TypeScriptIsNullable]
        public Boolean? IsOrphaned { get; set; }

        [TypeScriptIsNullable]
        public Int32? GroupDatabaseId { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }

        /// <summary>
        /// Stays nullable so that a row with no sign-in data can be told apart from a blocked one.
        /// </summary>
        [TypeScriptIsNullable]
        public Boolean? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        [EmailColumnDefinition(Position = 3, IsVisibleByDefault = false, MinWidth = 300)]
        public String Email { get; set; }

        /// <summary>
        /// Maps null to an empty string, false to "Blocked" and true to "Allowed"; for example
        /// SignInEnabled = false shows "Blocked".
        /// </summary>
        [TypeScriptIsNullable]
        [ColumnDefinition(HeaderText = "Sign-in Status", IsVisibleByDefault = false, Width = 120, MinWidth = 120)]
        public String SignInStatus => !SignInEnabled.HasValue ? "" : !SignInEnabled.Value ? "Blocked" : "Allowed";

        /// <summary>
        /// Hidden by default but selectable as a boolean column.
        /// </summary>
        [BoolColumnDefinition(HeaderText = "Is External User", IsVisibleByDefault = false, Width = 125, MinWidth = 125)]
        public Boolean IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public Boolean? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        [ColumnDefinition]
        public String Access { get; set; }

        /// <summary>
        /// Kept off the TypeScript side while Access carries the display text.
        /// </summary>
        [TypeScriptIgnore]
        public CollaboratorTypeEnum AccessType { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        /// <summary>
        /// Non-nullable, so rows that never set it carry 0.
        /// </summary>
        public Int32 SharePointObjectId { get; set; }

    }
}
