/*
 * Grid row that can hold child rows, and each node gets its own empty Children list from the
 * constructor.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels
{
    [TypeScript]
    public class TreeListData : GridRowData
    {
        private bool _hasChildren;
        [TypeScriptIsNullable] public virtual List<TreeListData> Children { get; set; }

        public virtual bool HasChildren
        {
            // True when Children has any item or the flag was set. A node can be marked expandable
            // with an empty or null list, but setting false does not hide a non-empty list.
            get => (Children != null && Children.Count > 0) || _hasChildren;
            set => _hasChildren = value;
        }

        public TreeListData()
        {
            Children = new List<TreeListData>();
        }
    }
}
