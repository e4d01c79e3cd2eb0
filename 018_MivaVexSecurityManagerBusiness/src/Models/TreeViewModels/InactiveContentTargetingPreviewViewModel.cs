/*
 * Holds one flat tree-list row for previewing inactive content targeting. The row mixes site
 * fields (type, id, URL), sharing and activity state, and user fields such as email, sign-in and
 * external flags. Many fields are nullable, so a row need not supply all of them. The one derived
 * member, SignInStatus, turns the nullable SignInEnabled flag into display text.
 */
using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    [TypeScript]
    public class InactiveContentTargetingPreviewViewModel : FlatTreeListData, IUserIconFormatter, ISiteIconFormatter
    {
        public SiteTypeEnum SiteType { get; set; }
        public int SiteId { get; set; }

        [TypeScriptIsNullable]
        public string SiteUrl { get; set; }
        [TypeScriptIsNullable]
        [ExternalLinkColumnDefinition(nameof(SiteUrl), HeaderText = "URL", IsPrintable = false, Position = 2, MinWidth = 100)]
        public string RelativeUrl { get; set; }

        [TypeScriptIsNullable]
        [ColumnDefinition(HeaderText = "Sharing Settings", MinWidth = 230, Width = 230)]
        public string ExternalSharingState { get; set; }
        [TypeScriptIsNullable]
        public bool? IsOrphaned { get; set; }
        [TypeScriptIsNullable]
        [ActivityColumnDefinition(HeaderText = "Activity", MinWidth = 100)]
        public ActivityTypeEnum? IsActive { get; set; }
        public DateTime? LastActivity { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        [EmailColumnDefinition(Position = 3, IsVisibleByDefault = false, MinWidth = 300)]
        public string Email { get; set; }

        [TypeScriptIsNullable]
        [ColumnDefinition(HeaderText = "Sign-in Status", IsVisibleByDefault = false, Width = 120, MinWidth = 120)]
        public string SignInStatus => SignInEnabled.HasValue
            ? (SignInEnabled.Value ? "Allowed" : "Blocked")
            : "";
        [BoolColumnDefinition(IsVisibleByDefault = false, Width = 125, MinWidth = 125)]
        public bool IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }
    }
}
