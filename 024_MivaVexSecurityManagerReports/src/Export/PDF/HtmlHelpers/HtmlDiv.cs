/*
 * Writes a div that opens when constructed and closes on Dispose. A null or empty class name adds
 * no class attribute.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers
{
    public class HtmlDiv : HtmlBase, IDisposable
    {
        public HtmlDiv(HtmlTextWriter writer, string className = null) : base(writer)
        {
            addClass(className);
            _writer.RenderBeginTag(HtmlTextWriterTag.Div);
        }

        public void Dispose()
        {
            _writer.RenderEndTag();
        }
    }
}
