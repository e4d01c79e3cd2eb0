/*
 * Serializes a ReportResponseDTO to JSON while capping the number of report rows written.
 * WriteJson writes every non-null property through the serializer except ReportDataSource, which
 * goes through writeReportDataSourceJson under a row budget read from options. Tree data sources
 * are flattened into objects that carry treeId and treeParentId. Each row that is written or
 * passed to a call uses up one unit of the budget. Hidden nodes are collected into a per-call
 * ReportObjectsCache and written afterwards, grouped by permissions scope. A throttlingState
 * property is appended at the end. Reading JSON is not supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using MivaVex.SecurityManager.Business.Data;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Application.DTOs.Report
{
    internal class ReportResponseConverter : JsonConverter
    {
        /// <summary>
        /// Properties are emitted in contract order, each under its resolved PropertyName. Null
        /// values are skipped rather than written as null.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var isThrottled = false;
            var reportResponse = value as ReportResponseDTO;

            // A value that is not a ReportResponseDTO makes the method return before it writes
            // anything.
            if (reportResponse == null) return;

            var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(value.GetType());
            writer.WriteStartObject();

            foreach (var property in contract.Properties)
            {
                if (property.Ignored) continue;

                var propertyValue = property.ValueProvider.GetValue(reportResponse);

                if (propertyValue == null) continue;

                writer.WritePropertyName(property.PropertyName);

                // The match is on the CLR name (UnderlyingName), so it holds whatever naming the
                // contract resolver applies to PropertyName.
                if (property.UnderlyingName == "ReportDataSource")
                {
                    writeReportDataSourceJson(writer, propertyValue, reportResponse.ReportType, serializer,
                        reportResponse.CancellationToken, ref isThrottled);
                }
                else
                {
                    serializer.Serialize(writer, propertyValue);
                }
            }

            // This is written after the loop so that isThrottled already reflects any trimming of
            // ReportDataSource.
            writeThrottlingStateJson(writer, serializer, reportResponse, isThrottled);

            writer.WriteEndObject();
        }

        private void writeThrottlingStateJson(JsonWriter writer, JsonSerializer serializer, ReportResponseDTO reportResponse, bool isThrottled)
        {
            var throttlingStateEnum = reportResponse.InitialThrottlingState;

            // The initial state from the report is kept unless row trimming happened during this
            // write, in which case MaximumSizeLimitReached overrides it.
            if (isThrottled)
            {
                throttlingStateEnum = Base.Enums.Reports.ReportThrottlingStateEnum.MaximumSizeLimitReached;
            }

            writer.WritePropertyName("throttlingState");
            serializer.Serialize(writer, throttlingStateEnum);
        }

        private void writeReportDataSourceJson(JsonWriter writer, object value, ReportTypeEnum reportType,
            JsonSerializer serializer, System.Threading.CancellationToken cancellationToken, ref bool isThrottled)
        {
            // Audit report types read a separate row-limit option. The value is passed by
            // reference below and counted down as rows are written.
            var maximumNumberOfRows = OptionsRepositoryObsolete.GetOption_Integer(reportType.IsAuditReportType() ? Business.Enums.OptionIDEnum.MaxNumberOfAuditRowsInReportUI : Business.Enums.OptionIDEnum.MaxNumberOfRowsInReportUI);

            if (value is Base.Model.BaseModels.BaseTreeModels.IFilterableTreeListData rootNode)
            {
                var cache = new ReportObjectsCache();
                writeFilterableHierarchy(writer, rootNode, serializer, cache, cancellationToken, ref maximumNumberOfRows);
                // Throttling is reported whenever the budget ends at exactly zero, including when
                // the last allowed row was also the last row. For example, a limit of 3 and a tree
                // of exactly 3 rows marks the response as throttled.
                isThrottled = isThrottled || maximumNumberOfRows == 0;
            }
            else if (value is FlatTreeListData rootNode2)
            {
                var cache = new ReportObjectsCache();
                writeFlatHierarchy(writer, rootNode2, serializer, cache, cancellationToken, ref maximumNumberOfRows);
                isThrottled = isThrottled || maximumNumberOfRows == 0;
            }
            else if(value is IEnumerable)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Take caps a plain sequence at the limit. Throttled is then set when the count
                // reaches the limit, so with a limit of 500 and exactly 500 items it is set.
                var items = ((IEnumerable)value).Cast<object>().Take(maximumNumberOfRows).ToList();
                serializer.Serialize(writer, items);
                isThrottled = isThrottled || items.Count >= maximumNumberOfRows;
            }
            else
            {
                cancellationToken.ThrowIfCancellationRequested();
                serializer.Serialize(writer, value);
            }
        }

        /// <summary>
        /// Writes { filterableDataSource: { key: [rows] }, initialKey, then the extra tree data }.
        /// Tree ids start at 1 for each call, and top-level rows have the parent id -1.
        /// </summary>
        private void writeFilterableHierarchy(JsonWriter writer, IFilterableTreeListData rootNode,
            JsonSerializer serializer, ReportObjectsCache cache, System.Threading.CancellationToken cancellationToken, ref int nodesRemaining)
        {
            var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(((object)rootNode).GetType());
            writer.WriteStartObject();

            var nextNodeId = 0;

            writer.WritePropertyName("filterableDataSource");
            writer.WriteStartObject();

            foreach (var sharePointObjectFlatTree in rootNode.MappedTree)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Once the budget reaches zero, any remaining MappedTree keys are left out
                // entirely rather than written as empty arrays.
                if (nodesRemaining <= 0) break;

                writer.WritePropertyName(sharePointObjectFlatTree.Key);
                writer.WriteStartArray();

                foreach (var filterFlathTreeNode in sharePointObjectFlatTree.Value.Children)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (nodesRemaining <= 0) break;

                    // The budget drops before the child is written, including when the child turns
                    // out to be hidden and is only cached.
                    nodesRemaining--;

                    writeFlatHierarchyNode(writer, filterFlathTreeNode as FlatTreeListData, serializer, cache, -1, ref nextNodeId, ref nodesRemaining);
                }

                writer.WriteEndArray();
            }

            writer.WriteEndObject();

            // initialKey is written after the data source, so the tree ids are already assigned by
            // this point.
            writer.WritePropertyName("initialKey");
            serializer.Serialize(writer, rootNode.InitialKey);

            writeExtraFlatTreeData(writer, serializer, cache, cancellationToken, ref nodesRemaining, nextNodeId);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Writes { originalDataSource: [rows], then the extra tree data }. Example with a budget
        /// of 3: A takes 3 to 2 and gets id 1, its children A1 and A2 take it to 1 and then 0 with
        /// ids 2 and 3, and sibling B is not written.
        /// </summary>
        private void writeFlatHierarchy(JsonWriter writer, FlatTreeListData rootNode, 
            JsonSerializer serializer, ReportObjectsCache cache, System.Threading.CancellationToken cancellationToken, ref int nodesRemaining)
        {
            var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(((object)rootNode).GetType());
            writer.WriteStartObject();

            writer.WritePropertyName("originalDataSource");
            writer.WriteStartArray();

            var nextNodeId = 0;

            foreach (var rootChild in rootNode.Children)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (nodesRemaining <= 0) break;

                nodesRemaining--;

                writeFlatHierarchyNode(writer, (FlatTreeListData)rootChild, serializer, cache, -1, ref nextNodeId, ref nodesRemaining);
            }

            writer.WriteEndArray();

            writeExtraFlatTreeData(writer, serializer, cache, cancellationToken, ref nodesRemaining, nextNodeId);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Finishes a tree object using what the cache collected during the main walk:
        /// expandedRowKeys, hiddenDataSource, parentToHiddenNode and nextNodeId.
        /// </summary>
        private void writeExtraFlatTreeData(JsonWriter writer, JsonSerializer serializer, ReportObjectsCache cache, 
            System.Threading.CancellationToken cancellationToken, ref int nodesRemaining, int nextNodeId)
        {
            writer.WritePropertyName("expandedRowKeys");
            // Parents that have hidden children are excluded here. If row 5 was expanded and had a
            // hidden child, 5 appears only in parentToHiddenNode.
            serializer.Serialize(writer, cache.ExpandedRowKeys.Except(cache.ParentToScope.Keys));

            writer.WritePropertyName("hiddenDataSource");
            writer.WriteStartObject();

            // The budget is checked only between scopes. A scope that has started is written in
            // full at its top level, and only the children of those nodes consume the budget.
            foreach (var scopeHiddenNode in cache.HiddenNodes)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (nodesRemaining <= 0) break;

                writer.WritePropertyName($"{scopeHiddenNode.Key}");
                writer.WriteStartArray();

                // Hidden rows get their own ids starting at 1 within each scope, separate from
                // nextNodeId. Their treeParentId is the scope key.
                var localCount = 0;

                foreach (var hiddenNode in scopeHiddenNode.Value.Values)
                {
                    // Passing false writes hidden nodes instead of caching them again.
                    writeFlatHierarchyNode(writer, hiddenNode, serializer, cache, scopeHiddenNode.Key, ref localCount, ref nodesRemaining, false);
                }

                writer.WriteEndArray();
            }

            writer.WriteEndObject();

            // Maps a visible row's tree id to the permissions scope key under which its hidden
            // children appear in hiddenDataSource.
            writer.WritePropertyName("parentToHiddenNode");
            writer.WriteStartObject();

            foreach (var parentToScope in cache.ParentToScope)
            {
                writer.WritePropertyName($"{parentToScope.Key}");
                writer.WriteValue(parentToScope.Value);
            }

            writer.WriteEndObject();

            // This is the next id that would follow the visible rows, not counting the ids given
            // to hidden rows.
            writer.WritePropertyName("nextNodeId");
            writer.WriteValue(nextNodeId);
        }

        /// <summary>
        /// Writes one node and then recurses into its children depth-first, so a parent always gets
        /// a lower tree id than its descendants. A null node writes nothing and takes no id.
        /// </summary>
        private void writeFlatHierarchyNode(JsonWriter writer, FlatTreeListData node, JsonSerializer serializer,
            ReportObjectsCache cache, int parentId, ref int nextNodeId, ref int nodesRemaining, bool ignoreHiddenNodes = true)
        {
            if (node == null)
            {
                return;
            }

            // When ignoreHiddenNodes is true, a hidden node is stored in the cache under the
            // current parentId and takes no tree id, and its children are not visited here.
            if (ignoreHiddenNodes && node.IsHidden)
            {
                cache.AddHiddenNode(node, parentId);

                return;
            }

            var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(((object)node).GetType());
            writer.WriteStartObject();

            foreach (var property in contract.Properties)
            {
                if (property.Ignored) continue;
                var propertyValue = property.ValueProvider.GetValue(node);

                if (propertyValue == null) continue;

                writer.WritePropertyName(property.PropertyName);
                serializer.Serialize(writer, propertyValue);
            }

            // Extension data is written after the contract properties, with each key turned into a
            // property name by ToString.
            if(contract.ExtensionDataGetter != null)
            {
                var propertyValue = contract.ExtensionDataGetter(node);

                if(propertyValue != null)
                {
                    foreach (var kvp in propertyValue)
                    {
                        writer.WritePropertyName(kvp.Key.ToString());
                        serializer.Serialize(writer, kvp.Value);
                    }
                }
            }

            // Pre-increment makes the first id 1, so -1 can never collide with a real parent id.
            var thisNodeId = ++nextNodeId;

            writer.WritePropertyName("treeId");
            writer.WriteValue(thisNodeId);

            writer.WritePropertyName("treeParentId");
            writer.WriteValue(parentId);

            writer.WriteEndObject();

            // A parent id goes into ExpandedRowKeys as soon as the node has any children, even if
            // the budget then stops them from being written.
            if(node?.Children?.Any() == true)
            {
                cache.ExpandedRowKeys.Add(thisNodeId);

                foreach (var child in node.Children)
                {
                    // Each row uses up the limit, one each before the call. Hidden group rows
                    // never reduce it.
                    if (nodesRemaining <= 0) return;

                    nodesRemaining--;

                    writeFlatHierarchyNode(writer, (FlatTreeListData)child, serializer, cache, thisNodeId, ref nextNodeId, ref nodesRemaining, ignoreHiddenNodes);
                }
            }
        }

        /// <summary>
        /// Deserialization throws NotSupportedException, so this converter only writes.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            // IsAssignableFrom means types derived from ReportResponseDTO are also handled by this
            // converter.
            return typeof(ReportResponseDTO).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Holds state for one data-source write: expanded row ids, hidden nodes grouped by scope
        /// and keyed by DatabaseId, and the first scope seen for each parent.
        /// </summary>
        class ReportObjectsCache
        {
            public readonly HashSet<int> ExpandedRowKeys = new HashSet<int>();
            public readonly Dictionary<int, Dictionary<int, FlatTreeListData>> HiddenNodes = new Dictionary<int, Dictionary<int, FlatTreeListData>>();
            public readonly Dictionary<int, int> ParentToScope = new Dictionary<int, int>();

            public void AddHiddenNode(FlatTreeListData node, int parentId)
            {
                // A hidden node without a parent permissions scope is dropped: it is neither
                // written nor cached.
                if (!node.SharePointObjectParentPermissionsScope.HasValue)
                    return;

                if (!HiddenNodes.ContainsKey(node.SharePointObjectParentPermissionsScope.Value))
                {
                    HiddenNodes.Add(node.SharePointObjectParentPermissionsScope.Value, new Dictionary<int, FlatTreeListData>());
                }

                // The same DatabaseId within a scope is stored once, and the first node seen is
                // kept.
                if(!HiddenNodes[node.SharePointObjectParentPermissionsScope.Value].ContainsKey(node.DatabaseId))
                {
                    HiddenNodes[node.SharePointObjectParentPermissionsScope.Value].Add(node.DatabaseId, node);
                }

                // If a parent has hidden children in several scopes, only the first scope is
                // recorded for it.
                if(!ParentToScope.ContainsKey(parentId))
                {
                    ParentToScope.Add(parentId, node.SharePointObjectParentPermissionsScope.Value);
                }
            }
        }
    }
}
