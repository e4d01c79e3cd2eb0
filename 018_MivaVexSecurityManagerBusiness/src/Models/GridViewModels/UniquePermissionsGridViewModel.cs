/*
 * Holds a row for a grid of items with unique permissions: the item name as a drill-down link, its
 * URL, the change date and who performed the change. The enum and flag properties below carry no
 * column attributes, and the class implements ISpObjectIconFormatter and ISiteIconFormatter.
 */
using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    public class UniquePermissionsGridViewModel: GridRowData, ISpObjectIconFormatter, ISiteIconFormatter
    {
        
        [DrillColumnDefinition(LinkTargetTypeEnum.Blade, HeaderText = "Item")]
        public override string Name
        {
            get;
            set;
        }
        
        [ExternalLinkColumnDefinition]
        public string Url { get; set; }

        [DateColumnDefinition(HeaderText = "Change Date")]
        public DateTime? ChangeDate { get; set; }
        
        [ColumnDefinition]
        public string PerformedBy { get; set; }

        /// <summary>
        /// Both SharePointObjectType and ListTemplateType are nullable, so a row can leave either
        /// unset, unlike IsRootWeb, IsUnique and SiteType, which always hold a value.
        /// </summary>
        public SharePointObjectTypeEnum? SharePointObjectType { get; set; }
        public SharePointListTemplateTypeEnum? ListTemplateType { get; set; }
        public bool IsRootWeb { get; set; }
        public bool IsUnique { get; set; }
        public SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// Marked TypeScriptIsNullable, unlike the two nullable enums above, which carry no such
        /// attribute.
        /// </summary>
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }
    }
}
