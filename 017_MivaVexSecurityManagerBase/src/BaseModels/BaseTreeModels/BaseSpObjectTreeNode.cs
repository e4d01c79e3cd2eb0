/*
 * Nested-tree counterpart of BaseSpObjectFlatTreeNode with the same SharePoint object fields, but
 * it derives from TreeListData. Its Children are therefore not marked JsonIgnore. It has no
 * SiteTypeLabel column, and its SiteType is not virtual.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels
{
    [TypeScript]
    public class BaseSpObjectTreeNode : TreeListData, ISpObjectIconFormatter, ISiteIconFormatter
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

        public SiteTypeEnum SiteType { get; set; }
    }
}
