/*
 * Tree grid payload: the rows, the initially expanded row keys, a next node id and a map from
 * parent id to hidden node id.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Model.CustomJsonReportResponse
{
    [TypeScript]
    public class ExpandableTreeDataSource
    {
        public IEnumerable<GridRowData> OriginalDataSource { get; set; }
        public IEnumerable<int> ExpandedRowKeys { get; set; }
        public int NextNodeId { get; set; }
        public Dictionary<int, int> ParentToHiddenNode { get; set; }
    }
}
