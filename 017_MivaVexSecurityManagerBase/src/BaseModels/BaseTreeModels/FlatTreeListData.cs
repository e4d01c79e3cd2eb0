/*
 * Tree row for flat display: it moves the Name drill column to position 1 with export position 50.
 * It keeps Children, IsHidden and the parent permissions scope out of both JSON output and the
 * generated TypeScript model.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels
{
    [TypeScript]
    public class FlatTreeListData : TreeListData
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.CurrentTab, Position = 1, MinWidth = 300, ExportPosition = 50)]
        public override string Name { get; set; }

        /// <summary>
        /// The TreeListData constructor still sets this to an empty list. HasChildren is not
        /// ignored, so JSON can report children while omitting the list.
        /// </summary>
        [TypeScriptIgnore]
        [JsonIgnore]
        public override List<TreeListData> Children { get; set; }

        [TypeScriptIgnore]
        [JsonIgnore]
        public bool IsHidden { get; set; }

        [TypeScriptIgnore]
        [JsonIgnore]
        public int? SharePointObjectParentPermissionsScope { get; set; }
    }
}
