/*
 * Row model for the SharePoint groups grid, where a row can stand for a group, a site object or a
 * user. It implements the user, SharePoint object and site icon formatter contracts. That is why
 * the identity and object fields (principal, object type, list template, root web, uniqueness,
 * site type) sit side by side. RelativeUrl is computed from SiteCollectionUrl, so only the full
 * URL is stored.
 */
using System;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    [TypeScript]
    public class SharePointGroupsViewModel : FlatTreeListData, IUserIconFormatter, ISpObjectIconFormatter, ISiteIconFormatter
    {
        public String SiteCollectionUrl { get; set; }

        /// <summary>
        /// Recomputed by UrlUtilities.GetRelativeUrl on each read; displays relative text but links
        /// to SiteCollectionUrl, and is visible by default but not printable.
        /// </summary>
        [ExternalLinkColumnDefinition("SiteCollectionUrl", HeaderText = "URL", IsPrintable = false, IsVisibleByDefault = true)]
        public String RelativeUrl => UrlUtilities.GetRelativeUrl(SiteCollectionUrl);

        [ColumnDefinition]
        public String Access { get; set; }
        
        /// <summary>
        /// Email column hidden until the user turns it on.
        /// </summary>
        [EmailColumnDefinition(IsVisibleByDefault = false)]
        public String Email { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }

        public bool IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        /// <summary>
        /// Nullable because rows that are principals have no SharePoint object type.
        /// </summary>
        public SharePointObjectTypeEnum? SharePointObjectType { get; set; }

        public SharePointListTemplateTypeEnum? ListTemplateType { get; set; }

        public bool IsRootWeb { get; set; }

        public bool IsUnique { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// Non-nullable, so rows without a group carry 0.
        /// </summary>
        public Int32 GroupId { get; set; }
    }
}
