/*
 * Turns a tree of object and principal nodes into flat export rows, one per principal, and renders
 * dynamic permission columns as boolean cells. A stack-driven depth-first walk pairs each node
 * with the nearest object node above it. Object nodes produce no row but supply the URL, name,
 * type and inheritance flag copied into their descendants' principal rows. Non-group children and
 * their subtrees come before group children.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels;
using MivaVex.SecurityManager.Reports.Export.Utils;
using MivaVex.XCellKit;
using System.Collections.Generic;
using static System.IEnumerableExtensions;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    public class HierarchyReportExportExcel : ExportExcel
    {
        /// <summary>
        /// Stack entry. ObjectNode is the context for Node's row: it is null for the root and below
        /// any node that is neither a principal nor an object node.
        /// </summary>
        protected class ExportHierarchyHelperClass
        {
            public readonly TreeListData Node;
            public readonly ObjectHierarchyTreeViewModel ObjectNode;

            public ExportHierarchyHelperClass(TreeListData node, ObjectHierarchyTreeViewModel objectNode)
            {
                this.Node = node;
                this.ObjectNode = objectNode;
            }
        }

        protected readonly IMapper _mapper;
        public HierarchyReportExportExcel(ExportDataSet exportData, IMapper mapper, int maxRowCount)
            : base(exportData, maxRowCount)
        {
            _mapper = mapper;
        }

        protected override IEnumerable<object> getDataSource()
        {
            var startingNode = _exportData.Data as TreeListData;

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
                // A null result means the node is not a principal. Its children then take this
                // node as context if it is an object node, otherwise null.
                if (mappedNode == null)
                {
                    realObjectNode = current.Node as ObjectHierarchyTreeViewModel;
                }
                else
                {
                    yield return mappedNode;
                }

                var children = current.Node.Children;
                if (children != null)
                {
                    var principalChildren = new Queue<ExportHierarchyHelperClass>();

                    // Children are scanned last to first; groups are pushed at once and other
                    // children are queued. Example: non-group A, group B, non-group C give queue
                    // C, A and stack B. Pushing the queue then gives pop order A, C, B.
                    for (int i = current.Node.Children.Count - 1; i >= 0; i--)
                    {
                        if (children[i].EntityType == EntityTypeEnum.Group)
                        {
                            nodesToMap.Push(new ExportHierarchyHelperClass(children[i], realObjectNode));
                        }
                        else
                        {
                            principalChildren.Enqueue(new ExportHierarchyHelperClass(children[i], realObjectNode));
                        }
                    }

                    // Pushing the queue front to back restores child order and places these
                    // entries above every group entry.
                    principalChildren.ForEach(un => nodesToMap.Push(un));
                }
            }
        }

        /// <summary>
        /// Returns null for object nodes and any other non-principal node; only principal nodes
        /// become rows.
        /// </summary>
        protected ExportHierarchyTreeViewModels mapTreeListData(TreeListData node, ObjectHierarchyTreeViewModel objectNode)
        {
            if (node is ObjectHierarchyTreeViewModel)
            {
                return null;
            }
            var principalNode = node as PrincipalHierarchyTreeViewModel;
            if (principalNode != null)
            {
                var exportHierarchyTreeViewModel = new ExportHierarchyTreeViewModels();
                _mapper.Map(principalNode, exportHierarchyTreeViewModel, opt => opt.AfterMap((src, dest) =>
                {
                    dest.Url = objectNode?.Url;
                    dest.ObjectName = objectNode?.ObjectName;
                    dest.ObjectType = objectNode?.ObjectType;
                    // Without an object context the object columns stay null and
                    // InheritsPermissions defaults to false.
                    dest.InheritsPermissions = objectNode?.InheritsPermissions ?? false;
                }));
                return exportHierarchyTreeViewModel;
            }
            return null;
        }

        protected override SpreadsheetCell createCell(ColumnDefinition column, SecurityManager.Base.BaseModels.BaseGridModels.GridRowData rowData)
        {
            string displayValue = column.DisplayValue;
            if (rowData is PrincipalHierarchyTreeViewModel principalData)
            {
                // A DynamicPermissions key equal to the column's display value yields a true
                // boolean cell. A missing key or a null dictionary falls back to the base cell.
                if (principalData.DynamicPermissions?.ContainsKey(displayValue) ?? false)
                {
                    return createBooleanCell(column, true);
                }
            }
            return base.createCell(column, rowData);
        }
        
    }
}
