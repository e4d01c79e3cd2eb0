/*
 * Row model for the sharing links tree, where each row is a SharePoint object with a sharing link.
 * Each row carries the object's identity, the link type and URL, creation and expiry dates, and
 * audit data. It derives from TreeListData rather than the flat variant. The URL appears twice: a
 * CSV-only full Url column and an on-screen RelativeUrl computed from it. PrincipalType and
 * ArtificialGroupType are fixed, so every row presents as a group principal for icon formatting.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Permissions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Permissions;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    [TypeScript]
    public class SharingLinksTreeViewModel : TreeListData, ISiteIconFormatter, ISpObjectIconFormatter, IAuditRowInfoData, IUserIconFormatter
    {
        public Int32 SiteID { get; set; }
        public String SiteName { get; set; }
        /// <summary>
        /// Group Type.
        /// </summary>
        public SiteTypeEnum SiteType { get; set; }

        [DrillColumnDefinition(LinkTargetTypeEnum.SharePointObject, MinWidth = 350, Width = 350)]
        public override String Name { get; set; }

        /// <summary>
        /// Export-only full URL: IsAvailableOnReport is false and the printable format is CSV,
        /// while RelativeUrl covers the on-screen grid.
        /// </summary>
        [ColumnDefinition(HeaderText = "URL", PrintableFormatType = ExportFormatTypeEnum.Csv, IsAvailableOnReport = false)]
        public String Url { get; set; }

        /// <summary>
        /// Computed on each read from Url by UrlUtilities.GetRelativeUrl.
        /// </summary>
        [ExternalLinkColumnDefinition("Url", HeaderText = "URL", IsPrintable = false, MinWidth = 400, Width = 400)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        public Int32 SharePointObjectId { get; set; }

        public SharePointObjectTypeEnum? SharePointObjectType { get; set; }

        public SharePointListTemplateTypeEnum? ListTemplateType { get; set; }

        public Boolean IsRootWeb { get; set; }

        public Boolean IsUnique { get; set; }

        /// <summary>
        /// Always shows the constant text "Open in SharePoint" on screen; in CSV export
        /// ExportDisplayValue swaps in the LinkUrl value, so the file holds the real address.
        /// </summary>
        [ExternalLinkColumnDefinition("LinkUrl", PrintableFormatType = ExportFormatTypeEnum.Csv, ExportDisplayValue = ExportValueTypeEnum.LinkUrl, MinWidth = 100, Width = 160)]
        public string Link => "Open in SharePoint";

        public string LinkUrl { get; set; }

        [ColumnDefinition(MinWidth = 200, Width = 360)]
        public string LinkType { get; set; }

        /// <summary>
        /// The numeric link type, set apart from the LinkType display text; nothing here keeps the
        /// two in step.
        /// </summary>
        public Int32 LinkTypeID { get; set; }

        /// <summary>
        /// Set only when the object group type is SPSharingLinkGroup
        /// </summary>
        [TypeScriptIsNullable]
        public Int32? AssociatedSharePointGroupID { get; set; }

        /// <summary>
        /// Nullable; rows lacking the date leave the cell blank.
        /// </summary>
        [TypeScriptIsNullable]
        [DateColumnDefinition(MinWidth = 170, Width = 170)]
        public DateTime? CreatedOn { get; set; }

        [TypeScriptIsNullable]
        [DateColumnDefinition(HeaderText = "Expiration Date", MinWidth = 170, Width = 170)]
        public DateTime? ExpiresOn { get; set; }

        /// <summary>
        /// These two fields serve IAuditRowInfoData. AuditItem has no initializer, so it is null
        /// until assigned.
        /// </summary>
        public AuditInfoEnum AuditInfoType { get; set; }
        public List<string> AuditItem { get; set; }
        /// <summary>
        /// Fixed to GROUP, so the icon formatter always treats a sharing link row as a group.
        /// </summary>
        public PrincipalTypeEnum PrincipalType => PrincipalTypeEnum.GROUP;
        public Boolean IsExternalUser { get; set; }
        public Boolean? SignInEnabled { get; set; }
        public Boolean? IsDeleted { get; set; }
        /// <summary>
        /// Always null; no artificial group type applies to these rows.
        /// </summary>
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType => null;
    }
}
