/*
 * Writes an HTML table for the PDF export. The constructor opens the table, and AddHeader writes a
 * thead holding one header cell per printable column. StartBody and EndBody bracket the tbody,
 * AddRow hands out rows to fill and dispose, and Dispose closes the table. Calls must follow that
 * order because every helper writes to the same writer's stack of open tags.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers
{
    public class HtmlTable : HtmlBase, IDisposable
    {
        // some columns need to change the styles specifically
        private readonly Dictionary<FormatTypeEnum, string> _customHeaderClasses =
            new Dictionary<FormatTypeEnum, string>
            {
                {FormatTypeEnum.BooleanToWord, "header-boolean"}
            };

        public HtmlTable(HtmlTextWriter writer, List<string> classNames = null) : base(writer)
        {
            addClass(classNames);

            _writer.RenderBeginTag(HtmlTextWriterTag.Table);
        }

        public void AddHeader(List<ColumnDefinition> columns)
        {
            // The thead opens before the row so the header row nests inside it, and it closes only
            // after the row is disposed.
            _writer.RenderBeginTag(HtmlTextWriterTag.Thead);

            using (var row = AddRow())
            {
                foreach (var col in columns)
                {
                    // Non-printable columns are skipped, so the header can have fewer cells than
                    // there are columns.
                    if (col.IsPrintable)
                    {
                        var classNames = new List<string>();

                        // Only BooleanToWord columns are mapped, and they get header-boolean. Any
                        // other format type adds no extra class.
                        if (_customHeaderClasses.ContainsKey(col.FormatType))
                        {
                            classNames.Add(_customHeaderClasses[col.FormatType]);
                        }

                        row.AddCell(col.HeaderText, classNames, col);
                    }
                }
            }

            _writer.RenderEndTag();
        }

        public void StartBody()
        {
            _writer.RenderBeginTag(HtmlTextWriterTag.Tbody);
        }

        public void EndBody()
        {
            _writer.RenderEndTag();
        }

        public HtmlRow AddRow(List<string> classNames = null)
        {
            return new HtmlRow(_writer, classNames);
        }

        /// <summary>
        /// The style is queued, not written. It attaches to the next tag begun on the writer, so
        /// call this just before creating the element it is meant for.
        /// </summary>
        public void SetStyle(HtmlTextWriterStyle name, string value)
        {
            _writer.AddStyleAttribute(name, value);
        }

        public void SetStyle(string name, string value)
        {
            _writer.AddStyleAttribute(name, value);
        }

        public void Dispose()
        {
            _writer.RenderEndTag();
        }
    }
}
