/*
 * Row model for orphaned users, each row pairing a user with the site where that user is orphaned.
 * Two drill-link columns point to different entities: DisplayName links to the user through
 * PrincipalId, and Name links to the site through DatabaseId. Manager drills through ManagerId.
 * AuditInfoType is fixed, and together with the AuditItem list it carries audit information for
 * the row.
 */
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript]
    public class OrphanedUsersGridViewModel : GridRowData, ISiteIconFormatter, IUserIconFormatter
    {
        /// <summary>
        /// Defaults to User and keeps that value unless a caller sets another principal type.
        /// </summary>
        public PrincipalTypeEnum PrincipalType { get; set; } = PrincipalTypeEnum.User;

        [DrillToLinkedColumnDefinition(nameof(PrincipalId), EntityTypeEnum.User, LinkTargetTypeEnum.Internal, HeaderText = "User", MinWidth=100)]
        public string DisplayName { get; set; }

        [DrillToLinkedColumnDefinition(nameof(DatabaseId), EntityTypeEnum.Site, LinkTargetTypeEnum.Internal, HeaderText = "Site", MinWidth=150)]
        public override string Name { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        [ColumnDefinition(HeaderText = "Site Type", MinWidth = 200, IsVisibleByDefault = false)]
        public string SiteTypeLabel => SiteType.GetDescription();

        /// <summary>
        /// Raw URL, kept off the report and exported with ExportDisplayValue set to PropertyName.
        /// The visible link below shortens it through UrlUtilities.GetRelativeUrl.
        /// </summary>
        [ColumnDefinition(ExportDisplayValue= ExportValueTypeEnum.PropertyName, IsVisibleByDefault = false, HeaderText = "URL", IsAvailableOnReport = false)]
        public string SiteCollectionUrl { get; set; }
        [ExternalLinkColumnDefinition(nameof(SiteCollectionUrl), HeaderText = "URL", IsVisibleByDefault = false, IsPrintable = false, MinWidth = 250)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(SiteCollectionUrl);

        public int PrincipalId { get; set; }

        [ColumnDefinition(IsVisibleByDefault = false, MinWidth = 150)]
        public string Username { get; set; }

        [ColumnDefinition(Width = 250, MinWidth = 100)]
        public string Status { get; set; }

        public bool IsExternalUser { get; set; }

        /// <summary>
        /// Nullable in both C# and TypeScript, so a row can leave the sign-in state unknown.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        public bool? IsDeleted { get; set; }

        [ColumnDefinition(Width = 120, MinWidth = 100)]
        public string Department { get; set; }

        /// <summary>
        /// Nullable so a user without a manager can be represented; the Manager column drills
        /// through this id.
        /// </summary>
        [TypeScriptIsNullable]
        public int? ManagerId { get; set; }

        [DrillToLinkedColumnDefinition(nameof(ManagerId), EntityTypeEnum.User, LinkTargetTypeEnum.Internal, HasIcon = false, MinWidth = 150, Width = 200)]
        public string Manager { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        /// <summary>
        /// Expression-bodied with no setter, so every instance reports OrphanedUsers as its audit
        /// info type.
        /// </summary>
        public AuditInfoEnum AuditInfoType => AuditInfoEnum.OrphanedUsers;

        public List<string> AuditItem { get; set; }
    }
}
