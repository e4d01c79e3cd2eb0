/*
 * Like ExpandableTreeDataSource, but with several flat row sets keyed by string and InitialKey as
 * the starting key. The expansion keys, next node id and hidden-node map are shared.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Model.CustomJsonReportResponse
{
    [TypeScript]
    public class FilterableTreeDataSource
    {
        public string InitialKey { get; set; }
        public Dictionary<string, IEnumerable<FlatTreeListData>> FilterableDataSource { get; set; }
        public IEnumerable<int> ExpandedRowKeys { get; set; }
        public int NextNodeId { get; set; }
        public Dictionary<int, int> ParentToHiddenNode { get; set; }
    }
}
