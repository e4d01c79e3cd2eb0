/*
 * Base for the PDF HTML helpers. It holds the shared writer and queues class attributes.
 * HtmlTextWriter attaches queued attributes to the next tag begun with RenderBeginTag, so
 * subclasses call addClass just before opening their tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers
{
    public abstract class HtmlBase
    {
        protected HtmlTextWriter _writer;

        protected HtmlBase(HtmlTextWriter writer)
        {
            _writer = writer;
        }

        /// <summary>
        /// Joins the names with single spaces. A null or empty list queues nothing, so the tag gets
        /// no class attribute.
        /// </summary>
        protected void addClass(List<string> classNames)
        {
            if (classNames != null && classNames.Any())
            {
                _writer.AddAttribute(HtmlTextWriterAttribute.Class, string.Join(" ", classNames));
            }
        }

        protected void addClass(string className)
        {
            if (string.IsNullOrEmpty(className) == false)
            {
                _writer.AddAttribute(HtmlTextWriterAttribute.Class, className);
            }
        }
    }
}
