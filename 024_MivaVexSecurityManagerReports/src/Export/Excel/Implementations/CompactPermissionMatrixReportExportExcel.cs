/*
 * Flattens a permission tree into export rows the same way as the base hierarchy export: a
 * depth-first walk with an explicit stack, emitting one row per principal node tagged with its
 * nearest object node. The difference is how non-group children are expanded. A child that has at
 * least one hidden flat child is not visited itself, and its children are visited in its place
 * under the same object context.
 */
using AutoMapper;
using MivaVex.SecurityManager.Reports.Export.Utils;
using System.Collections.Generic;
using static System.IEnumerableExtensions;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    public class CompactPermissionMatrixReportExportExcel : HierarchyReportExportExcel
    {
        public CompactPermissionMatrixReportExportExcel(ExportDataSet exportData, IMapper mapper, int maxRowCount)
            : base(exportData, mapper, maxRowCount)
        {
        }

        protected override IEnumerable<object> getDataSource()
        {
            var startingNode = _exportData.Data as SecurityManager.Base.BaseModels.BaseTreeModels.TreeListData;

            if (startingNode == null)
            {
                yield break;
            }

            var nodesToMap = new Stack<ExportHierarchyHelperClass>();
            nodesToMap.Push(new ExportHierarchyHelperClass(startingNode, null));
            while (nodesToMap.Any())
            {
                var current = nodesToMap.Pop();
                var mappedNode = this.mapTreeListData(current.Node, current.ObjectNode);
                var realObjectNode = current.ObjectNode;
                if (mappedNode == null)
                {
                    realObjectNode = current.Node as Business.Models.TreeViewModels.HierarchyTreeViewModels.ObjectHierarchyTreeViewModel;
                }
                else
                {
                    yield return mappedNode;
                }

                var children = current.Node.Children;
                if (children != null)
                {
                    var principalChildren = new Queue<ExportHierarchyHelperClass>();

                    for (int i = current.Node.Children.Count - 1; i >= 0; i--)
                    {
                        if (children[i].EntityType == SecurityManager.Base.Enums.EntityTypeEnum.Group)
                        {
                            nodesToMap.Push(new ExportHierarchyHelperClass(children[i], realObjectNode));
                        }
                        else
                        {
                            // HasChildren is tested first, so Children is enumerated only when the
                            // node reports having some; one hidden FlatTreeListData child is
                            // enough to trigger the replacement.
                            if (children[i].HasChildren && children[i].Children.Any(x => x is SecurityManager.Base.BaseModels.BaseTreeModels.FlatTreeListData && (x as SecurityManager.Base.BaseModels.BaseTreeModels.FlatTreeListData).IsHidden))
                            {
                                // Every child of the replaced node is queued, hidden or not. The
                                // replaced node yields no row, and its children inherit the
                                // current object context rather than the replaced node.
                                foreach (var un in children[i].Children)
                                {
                                    principalChildren.Enqueue(new ExportHierarchyHelperClass(un, realObjectNode));
                                }
                            }
                            else
                            {
                                principalChildren.Enqueue(new ExportHierarchyHelperClass(children[i], realObjectNode));
                            }
                        }
                    }

                    // Emptying the queue onto the stack after the loop puts these non-group
                    // entries above the group entries pushed during it. They are therefore popped,
                    // with their subtrees, before any group child.
                    principalChildren.ForEach(un => nodesToMap.Push(un));
                }
            }
        }
    }
}
