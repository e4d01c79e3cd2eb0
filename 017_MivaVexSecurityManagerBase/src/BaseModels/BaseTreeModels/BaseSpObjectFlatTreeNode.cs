/*
 * Flat tree row for a SharePoint object: its URL, nullable object and list template types,
 * root-web and unique-permissions flags, and site type. It implements the SharePoint object and
 * site icon formatter contracts.
 */
using System;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels
{
    [TypeScript]
    public class BaseSpObjectFlatTreeNode : FlatTreeListData, ISpObjectIconFormatter, ISiteIconFormatter
    {
        public virtual string Url { get; set; }

        [TypeScriptIsNullable]
        public SharePointListTemplateTypeEnum? ListTemplateType { get; set; }

        /// <summary>
        /// Type of the object (i.e. SharePoint Site, OneDrive Site, Teams site)
        /// </summary>
        [TypeScriptIsNullable]
        public SharePointObjectTypeEnum? SharePointObjectType { get; set; }

        public bool IsRootWeb { get; set; }

        public virtual bool IsUnique { get; set; }

        public virtual SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// Read-only column produced by SiteType.GetDescription on every read, so it changes
        /// whenever SiteType is set. It is hidden by default.
        /// </summary>
        [ColumnDefinition(HeaderText = "Site Type", MinWidth = 200, IsVisibleByDefault = false)]
        public virtual string SiteTypeLabel => SiteType.GetDescription();
    }
}
