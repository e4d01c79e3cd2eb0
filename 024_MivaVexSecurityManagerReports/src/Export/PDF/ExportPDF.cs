/*
 * Renders a report as HTML and converts it into PDF bytes written to the target stream. For normal
 * data, the table of rows is built first and then the header, and both are merged through the HTML
 * template. For a report whose state is not OK, a single status message takes the place of the
 * table. Only columns marked printable, visible by default and flagged for PDF are included. Rows
 * that are tree entries are indented by their depth. The header shows the report name, an optional
 * description and a message when the row threshold has been reached.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Reports.Formatters;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.IronPdf;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers;
using MivaVex.SecurityManager.Reports.Export.PDF.IconProvider;
using MivaVex.SecurityManager.Reports.Export.PDF.TemplateProvider;
using MivaVex.SecurityManager.Reports.Export.Utils;
using MivaVex.SecurityManager.Reports.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;

namespace MivaVex.SecurityManager.Reports.Export.PDF
{
    public class ExportPDF : BaseExport
    {
        /// <summary>
        /// Measured in points per tree level. For example, a TreeExportEntry at level 3 is indented
        /// 3 × 6 = 18pt.
        /// </summary>
        private const int TreeTextIndent = 6;

        protected readonly IronPDF _ironPdf; 
        protected readonly HtmlIconProvider _iconProvider;

        protected readonly ITemplateProvider _templateProvider;

        public ExportPDF(ExportDataSet exportData, int maxRowCount) : base(exportData, maxRowCount)
        {
            _ironPdf = new IronPDF();
            _iconProvider = new HtmlIconProvider();
            _templateProvider = new HtmlTemplateProvider();
        }

        protected override void export(Stream stream, IEnumerable<object> gridData, List<ColumnDefinition> columns)
        {
            var html = generateHtml(gridData, columns);
            internalExport(stream, html);
        }
        
        /// <summary>
        /// Wraps the encoded status text in a single div and uses it as the body. The header and
        /// template are the same as for a normal export, so the document keeps its usual layout.
        /// </summary>
        protected override void exportNotOkState(Stream stream, ReportStateEnum reportState)
        {
            string reportBody;
            using (var stringWriter = new StringWriter())
            {
                using (var writer = new HtmlTextWriter(stringWriter))
                {
                    using (var div = new HtmlDiv(writer))
                    {
                        writer.WriteEncodedText(getStatusText(reportState));
                    }
                    
                    reportBody = stringWriter.ToString();
                }
            }

            var htmlHeader = addHeader(_exportData.HeaderData);
            var html = _templateProvider.ApplyTemplate(htmlHeader, reportBody);
            internalExport(stream, html);
        }

        /// <summary>
        /// The PDF is produced as one byte array and written at the stream's current position. The
        /// BinaryWriter is flushed but not disposed, because disposing it would also close the
        /// stream before ExportService uploads it.
        /// </summary>
        private void internalExport(Stream stream, string html)
        {
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(_ironPdf.ExportAsByte(html));
            w.Flush();
        }
        
        /// <summary>
        /// All three conditions must hold. A printable column that is hidden by default, or one not
        /// flagged for PDF, is dropped.
        /// </summary>
        protected override List<ColumnDefinition> getColumnDefinitions()
        {
            return base.getColumnDefinitions()
                .Where(col => col.IsPrintable && col.IsVisibleByDefault && col.PrintableFormatType.HasFlag(ExportFormatTypeEnum.Pdf))
                .ToList();
        }
        
        /// <summary>
        /// The table is built before the header. The header reads isThresholdReached, so any state
        /// set while rows are enumerated is already in place.
        /// </summary>
        protected string generateHtml(IEnumerable<object> gridData, List<ColumnDefinition> columns)
        {
            var table = addTable(gridData, columns);
            var htmlHeader = addHeader(_exportData.HeaderData);

            var html = _templateProvider.ApplyTemplate(htmlHeader, table);

            return html;
        }

        protected string addTable(IEnumerable<object> gridData, List<ColumnDefinition> columns)
        {
            using (var stringWriter = new StringWriter())
            using (var writer = new HtmlTextWriter(stringWriter))
            using (var table = new HtmlTable(writer, new List<string>() {$"report report-{_exportData.ReportType.ToString()}"}))
            {
                table.AddHeader(columns);
                table.StartBody();

                foreach (var item in gridData)
                {
                    // A tree entry contributes its indentation and its Node. Any other item is
                    // cast to GridRowData, which gives null when the cast fails.
                    var exportData = item as TreeExportEntry;
                    if (exportData != null)
                    {
                        // The indent is set only for tree entries. A level-2 entry gets "12pt".
                        table.SetStyle("text-indent", $"{exportData.ExportLevel * TreeTextIndent}pt");
                    }
                    
                    using (var row = table.AddRow())
                    {
                        addRow(row, columns, exportData != null? exportData.Node : item as GridRowData);
                    }
                }
                
                table.EndBody();
                
                return stringWriter.ToString();
            }
        }
        
        private void addRow(HtmlRow row, List<ColumnDefinition> columns, GridRowData rowData)
        {
            foreach (var column in columns)
            {
                addCell(row, column, rowData);
            }
        }
        
        /// <summary>
        /// List columns are handled first. A null value gives an empty cell, except for activity
        /// and task-status columns, which handle null themselves. The remaining cases are tested in
        /// order, and the first matching column type decides the format.
        /// </summary>
        protected virtual void addCell(HtmlRow row, ColumnDefinition columnDefinition, GridRowData rowData)
        {
            if (columnDefinition.IsListColumn)
            {
                row.AddCell(getListValue(columnDefinition.DisplayValue, rowData));
                return;
            }
            
            var value = getValue(columnDefinition.DisplayValue, rowData);
            
            if (value == null && !(columnDefinition is ActivityColumnDefinition) && !(columnDefinition is TaskStatusColumnDefinition))
            {
                row.AddCell(string.Empty);
                return;
            }
            
            switch (columnDefinition)
            {
                case BoolColumnDefinition t:
                    // Unboxing is safe here because a null value already returned above.
                    row.AddBooleanCell((bool)value);
                    break;
                case DrillToLinkedColumnDefinition drillToLinkedColumn:
                case DrillColumnDefinition drillColumn:
                case IconOnlyColumnDefinition iconOnlyColumn:
                    row.AddContentWithIcon(new HtmlRowContentWithIcon()
                    {
                        Content = value.ToString(),
                        Icon = _iconProvider.GetIcon(columnDefinition, value, rowData),
                        IconClassName = _iconProvider.GetUserIconClassName(columnDefinition, value, rowData)
                    });
                    break;
                case DateColumnDefinition dateColumn:
                    // The nullable cast accepts the null that the earlier check lets through only
                    // for other column types. Here the value is always non-null.
                    row.AddDateCell((DateTime?)value);
                    break;
                case MegaByteSizeColumnDefinition t:
                    row.AddCell(HumanizeDataSize.GetHumanizedDataSize(value, DataSizeUnitEnum.MegaByte, DataSizeUnitEnum.MegaByte));
                    break;
                case ByteSizeColumnDefinition t:
                    row.AddCell(HumanizeDataSize.GetHumanizedDataSize(value, DataSizeUnitEnum.Byte, DataSizeUnitEnum.Kilobyte));
                    break;
                case ActivityColumnDefinition t:
                    // The nullable cast lets a null activity reach AddActivityCell.
                    row.AddActivityCell((ActivityTypeEnum?)value);
                    break;
                case TaskStatusColumnDefinition t:
                    // The status is read from the row itself, not from value. The row must
                    // implement ITaskStatusFormatter, or the cast throws.
                    var status = ((ITaskStatusFormatter)rowData).Status;
                    row.AddCell(status.GetDescription());
                    break;
                case ApplyPolicyOnSiteColumnDefinition t:
                    // This requires the row to be a SiteOverviewGridViewModel. The applied
                    // policies are joined with ", ".
                    row.AddCell(string.Join(", ", ((SiteOverviewGridViewModel)rowData).PoliciesApplied));
                    break;
                default:
                    row.AddCell(value.ToString());
                    break;
            }
        }
        
        /// <summary>
        /// Writes nested divs into the shared writer. The description and the throttle message
        /// appear only when present or reached, and all text is HTML-encoded.
        /// </summary>
        protected virtual void addHeader(ExportHeaderData headerData, HtmlTextWriter writer)
        {
            using (var div = new HtmlDiv(writer, "header"))
            {
                using (var reportName = new HtmlDiv(writer, "header__report-name"))
                {
                    writer.WriteEncodedText(headerData.ReportName);
                }
                
                if (!string.IsNullOrEmpty(headerData.ReportDescription))
                {
                    using (var reportDescription = new HtmlDiv(writer, "header__report-description"))
                    {
                        writer.WriteEncodedText(headerData.ReportDescription);
                    }   
                }

                if (isThresholdReached)
                {
                    using (var throttleMessage = new HtmlDiv(writer, "header__report-throttled-message"))
                    {
                        writer.WriteEncodedText(Strings.ExportRowThresholdReached);
                    }   
                }
            }
        }
        
        /// <summary>
        /// Renders the writer-based overload into a string for the template.
        /// </summary>
        protected virtual string addHeader(ExportHeaderData headerData)
        {
            using (var stringWriter = new StringWriter())
            using (var writer = new HtmlTextWriter(stringWriter))
            {
                addHeader(headerData, writer);
                
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are removed in builds without
        /// DEBUG. It writes the HTML into the parent directory of the application data folder, and
        /// failures are only logged.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        protected void exportHtml(string fileName, string html)
        {
            try
            {
                using (var fs = File.Create(Path.Combine(Path.GetDirectoryName(AppProperties.ApplicationDataFolder), fileName + ".html")))
                using (var sw = new StreamWriter(fs))
                {
                    sw.Write(html);
                }
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, "Error while generating pdf html");
            }
        }
    }
}
