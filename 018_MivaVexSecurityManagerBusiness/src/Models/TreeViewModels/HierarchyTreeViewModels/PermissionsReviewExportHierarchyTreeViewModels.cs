/*
 * Adds permissions-review variants of the hierarchy export row and the object tree row, plus a
 * small count summary for the permissions matrix. The export variant only swaps the Name column
 * for an icon-only one, and the object variant adds the key and map members that
 * IFilterableTreeListData requires.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Reports.Attributes;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Business.Utilities;
using System.Collections.Generic;

using TypeScript = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels
{
    public class PermissionsReviewExportHierarchyTreeViewModels : ExportHierarchyTreeViewModels
    {
        [IconOnlyColumnDefinition(Position = 1, MinWidth = 300, ExportPosition = 50)]
        public override string Name { get; set; }
    }

    public class PermissionsReviewObjectHierarchyTreeViewModel : ObjectHierarchyTreeViewModel, IFilterableTreeListData
    {
        public string InitialKey { get; set; }
        /// <summary>
        /// Maps string keys to tree rows; the caller sets its contents, and nothing here fills it.
        /// </summary>
        public Dictionary<string, FlatTreeListData> MappedTree { get; set; }
    }


    [TypeScript.TypeScript]
    public class PermissionsReviewPermissionsMatrixAdditionalData
    {
        public int AllSharedContentCount { get; set; }

        /// <summary>
        /// Nullable, unlike the other three counts, which default to zero when not set.
        /// </summary>
        [TypeScript.TypeScriptIsNullable]
        public int? SharedOutsideTheGroupCount { get; set; }

        public int SharedExternallyCount { get; set; }

        public int SharedWithAnyoneCount { get; set; }
    }
}
