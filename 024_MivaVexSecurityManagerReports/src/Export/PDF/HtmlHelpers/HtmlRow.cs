/*
 * Builds a table row on the shared writer. The constructor opens the tr, each Add method opens and
 * closes one td through HtmlCell, and Dispose closes the row. The writer keeps a single stack of
 * open tags, so cells must be added while the row is open, and the row must be disposed before
 * another row begins. Icons are svg elements that reference an id built from the icon's
 * description, and activity status is drawn as nested divs styled by class.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers
{
    public class HtmlRow : HtmlBase, IDisposable
    {
        public HtmlRow(HtmlTextWriter writer, List<string> classNames) : base(writer)
        {
            addClass(classNames);

            // Classes queued by addClass above go onto this tr.
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
        }

        public void AddCell(string content, List<string> classNames = null, ColumnDefinition colDefinition = null)
        {
            using (new HtmlCell(_writer, classNames, colDefinition))
            {
                // The text is HTML-encoded, so any markup in the content shows as literal
                // characters.
                _writer.WriteEncodedText(content);
            }
        }

        /// <summary>
        /// A false value leaves the icon cell empty. A true value draws the check icon with no
        /// extra class.
        /// </summary>
        public void AddBooleanCell(bool value)
        {
            using (new HtmlCell(_writer, new List<string>() { "icon-cell" }))
            {
                if (value)
                {
                    addIcon(HtmlIconsEnum.CheckIcon, null);
                }
            }
        }

        public void AddDateCell(DateTime? date)
        {
            using (new HtmlCell(_writer))
            {
                if (date.HasValue)
                {
                    // UTC values are converted to local time before formatting, while Local and
                    // Unspecified values are written as they are. A null date leaves the cell
                    // empty.
                    if (date.Value.Kind == DateTimeKind.Utc)
                    {
                        _writer.WriteEncodedText(date.Value.ToLocalTime().ToString());
                    }
                    else
                    {
                        _writer.WriteEncodedText(date.ToString());
                    }
                }
            }
        }

        public void AddContentWithIcon(HtmlRowContentWithIcon row)
        {
            using (new HtmlCell(_writer, new List<string>() { "formatted-cell" }))
            {
                if (row.Icon.HasValue)
                {
                    addIcon(row.Icon.Value, row.IconClassName);
                }

                _writer.WriteEncodedText(row.Content);
            }
        }

        /// <summary>
        /// Same as AddContentWithIcon, except the icon follows the text and gets the trailing-icon
        /// class.
        /// </summary>
        public void AddContentWithIconOnEnd(HtmlRowContentWithIcon row)
        {
            using (new HtmlCell(_writer, new List<string>() { "formatted-cell" }))
            {
                _writer.WriteEncodedText(row.Content);
                if (row.Icon.HasValue)
                {
                    addIcon(row.Icon.Value, row.IconClassName + " trailing-icon");
                }
            }
        }

        /// <summary>
        /// The class list is icon, then the icon's description, then the extra class. A null extra
        /// class just leaves a trailing space. The description also forms the fragment id that the
        /// use element points at.
        /// </summary>
        public void addIcon(HtmlIconsEnum icon, string iconClassName)
        {
            var svgName = icon.GetDescription();

            addClass("icon " + svgName + " " + iconClassName);
            _writer.RenderBeginTag("svg");
            // This attribute is queued after the svg has opened, so it lands on the use element
            // and not on the svg.
            _writer.AddAttribute("xlink:href", "#" + svgName);
            _writer.RenderBeginTag("use");
            _writer.RenderEndTag();
            _writer.RenderEndTag();
        }

        public void Dispose()
        {
            _writer.RenderEndTag();
        }

        /// <summary>
        /// Null shows a dash, Active shows a dot with class active, and UntilDate shows keep-until.
        /// Any other value shows inactive.
        /// </summary>
        public void AddActivityCell(ActivityTypeEnum? value)
        {
            using (new HtmlCell(_writer, new List<string>() { "icon-cell" }))
            {
                if (!value.HasValue)
                {
                    addNoWorkload();
                }
                else if (value == ActivityTypeEnum.Active)
                {
                    addActivityIcon("active");
                }
                else if (value == ActivityTypeEnum.UntilDate)
                {
                    addActivityIcon("keep-until");
                }
                else
                {
                    addActivityIcon("inactive");
                }
            }
        }

        /// <summary>
        /// For each item, writes its icon first, then its text, then a chevron unless it is the
        /// last item. Three items give two chevrons, and an empty list gives an empty cell.
        /// </summary>
        public void AddDetailsCell(List<HtmlRowContentWithIcon> rowContentWithIcons)
        {
            using (new HtmlCell(_writer, new List<string>() { "formatted-cell" }))
            {
                for (int i = 0; i < rowContentWithIcons.Count; i++)
                {
                    var rowContentWithIcon = rowContentWithIcons[i];
                    if (rowContentWithIcon.Icon.HasValue)
                    {
                        addIcon(rowContentWithIcon.Icon.Value, rowContentWithIcon.IconClassName + " trailing-icon");
                    }
                    _writer.WriteEncodedText(rowContentWithIcon.Content);
                    if (i < rowContentWithIcons.Count - 1)
                    {
                        addIcon(HtmlIconsEnum.Chevron, "chevron trailing-icon");
                    }
                }
            }
        }

        private void addNoWorkload()
        {
            _writer.RenderBeginTag(HtmlTextWriterTag.Div);
            _writer.Write("-");
            _writer.RenderEndTag();
        }

        /// <summary>
        /// The outer div carries activity-status, and the inner empty div carries dot plus the
        /// status class. Each addClass call comes right before its own RenderBeginTag, which keeps
        /// the two class lists on the right divs.
        /// </summary>
        private void addActivityIcon(string activity)
        {
            addClass("activity-status");
            _writer.RenderBeginTag(HtmlTextWriterTag.Div);
            addClass("dot " + activity);
            _writer.RenderBeginTag(HtmlTextWriterTag.Div);
            _writer.RenderEndTag();
            _writer.RenderEndTag();
        }
    }

    public class HtmlRowContentWithIcon
    {
        public string Content { get; set; }
        public HtmlIconsEnum? Icon { get; set; }
        public string IconClassName { get; set; }
    }
}
