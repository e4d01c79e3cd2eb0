/*
 * Turns a report's data into an export stream whose format each subclass defines. Export checks
 * the report state first: an OK report has its rows pulled lazily from either a flat grid or a
 * depth-first walk of a tree, wrapped in an ExportEnumerable with the row limit, and handed with
 * the column definitions to the subclass's export. Any other state goes to exportNotOkState
 * instead. Subclasses read cell values by reflection through getValue and getListValue, and can
 * use getStatusText for the message in the non-OK case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Export;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Reports.Export.Utils;

namespace MivaVex.SecurityManager.Reports.Export
{
    public abstract class BaseExport : IExportImplementation
    {
        protected readonly ExportDataSet _exportData;
        private readonly int _maxRowCount;
        /// <summary>
        /// Starts false and is set to true by the OnMaxRowCountReached handler wired up in Export,
        /// so subclasses can check it while or after they enumerate the rows.
        /// </summary>
        protected bool isThresholdReached { get; private set; }

        protected BaseExport(ExportDataSet exportData, int maxRowCount)
        {
            _exportData = exportData;
            _maxRowCount = maxRowCount;
        }

        /// <summary>
        /// Exports report data into stream in format defines by child element
        /// </summary>
        public void Export(Stream stream)
        {
            // Only an OK state builds a data source; every other state skips data loading and
            // calls exportNotOkState.
            if (_exportData.ReportState == ReportStateEnum.Ok)
            {
                var grid = new ExportEnumerable(getDataSource(), _maxRowCount);
                // The handler only records that the event fired; it does not stop the export
                // itself.
                grid.OnMaxRowCountReached += (sender, args) => isThresholdReached = true;
                export(stream, grid, getColumnDefinitions());
            }
            else
                exportNotOkState(stream, _exportData.ReportState);
        }

        protected abstract void export(Stream stream, IEnumerable<object> gridData, List<ColumnDefinition> columns);
        protected abstract void exportNotOkState(Stream stream, ReportStateEnum reportState);

        protected virtual List<ColumnDefinition> getColumnDefinitions() => _exportData.Columns;

        /// <summary>
        /// Gets the data source to be exported in a IEnumerable object to minimize memory and resources requirements 
        /// </summary>
        protected virtual IEnumerable<object> getDataSource()
        {
            switch (_exportData.ReportControlType)
            {
                case ReportControlTypeEnum.Tree: return createTreeDataSource();
                case ReportControlTypeEnum.Grid: return createGridDataSourceEnumerator();
                // Control types other than Tree and Grid give a null source, which is still passed
                // to ExportEnumerable.
                default: return null;
            }
        }

        private IEnumerable<GridRowData> createGridDataSourceEnumerator()
        {
            // The data is returned by reference, not copied; if it is not a GridRowData sequence,
            // the export gets an empty list rather than null.
            if (!(_exportData.Data is IEnumerable<GridRowData> data))
                return new List<GridRowData>();
            return data;
        }

        /// <summary>
        /// Walks the tree depth-first in pre-order with an explicit stack instead of recursion,
        /// yielding rows one at a time as the consumer asks for them.
        /// </summary>
        private IEnumerable<TreeExportEntry> createTreeDataSource()
        {
            if (!(_exportData.Data is TreeListData data))
                yield break;

            Stack<TreeExportEntry> stack = new Stack<TreeExportEntry>();

            // The root gets level -1 so it is never yielded, and its direct children start at
            // level 0.
            stack.Push(new TreeExportEntry { Node = data, ExportLevel = -1 });
            while (stack.Count > 0)
            {
                TreeExportEntry model = stack.Pop();
                if (model.ExportLevel >= 0) //We export only nodes with >=0 levels
                    yield return model;

                var children = model.Node.Children;
                if (children == null)
                    continue;

                // Children are pushed in reverse so the first child is popped first. For example,
                // root→[A, B] with A→[A1] yields A(0), A1(1), B(0).
                for (var index = model.Node.Children.Count - 1; index >= 0; index--)
                {
                    stack.Push(new TreeExportEntry { Node = children[index], ExportLevel = (model.ExportLevel + 1) });
                }
            }
        }

        protected object getValue(string propName, object sourceObject)
        {
            // A null source or a missing property gives null. String values come back with
            // surrounding whitespace removed, and other values are returned unchanged.
            var value = sourceObject?.GetType().GetProperty(propName.FirstCharToUpper())?.GetValue(sourceObject, null);
            if (value is string s)
                return s.Trim();
            return value;
        }
        protected string getListValue(string propName, object sourceObject)
        {
            // If the property value is not an IEnumerable, the result is an empty string instead
            // of a failure.
            var p = (sourceObject?.GetType().GetProperty(propName.FirstCharToUpper())?.GetValue(sourceObject, null) as IEnumerable)?.Cast<object>();
            if (p == null)
                return "";

            // Each element's Name property, read through getValue, becomes one entry in the
            // comma-separated result.
            var user = p.Select(o => getValue("Name", o).ToString());

            return string.Join(", ", user);
        }
        protected string getStatusText(ReportStateEnum state)
        {
            // NotExecutedYet and NoResults share the same message, Error has its own, and any
            // other state returns null.
            switch (state)
            {
                case ReportStateEnum.NotExecutedYet:
                case ReportStateEnum.NoResults:
                    return "There is no data to show for this report.";
                case ReportStateEnum.Error:
                    return "There was an error while exporting this report.";
            }

            return null;
        }
    }
}
