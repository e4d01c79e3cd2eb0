/*
 * Opens a td when constructed and closes it on Dispose, so text written inside a using block lands
 * in the cell. The class and the min-width style are queued before the tag begins so that they
 * attach to this td.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers
{
    public class HtmlCell : HtmlBase, IDisposable
    {
        public HtmlCell(HtmlTextWriter writer, List<string> classNames = null, ColumnDefinition columnDefinition = null) : base(writer)
        {
            addClass(classNames);
            // Only a positive MinWidth adds a style, so 120 becomes min-width:120px. Boolean
            // columns never get one, even with a width set.
            if (columnDefinition != null && columnDefinition.MinWidth > 0 && (!(columnDefinition is BoolColumnDefinition)))
            {
                _writer.AddStyleAttribute("min-width", string.Format("{0}px", columnDefinition.MinWidth));
            }

            _writer.RenderBeginTag(HtmlTextWriterTag.Td);
        }

        public void Dispose()
        {
            _writer.RenderEndTag();
        }
    }
}
