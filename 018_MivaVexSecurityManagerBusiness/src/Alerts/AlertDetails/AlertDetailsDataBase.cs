/*
 * Builds the HTML table rows for one alert detail shown in alert mail. GenerateHtml writes the
 * shared rows, then calls the subclass hook generateAdditionalHtml to append type-specific rows,
 * then closes the fragment. Subclasses add their rows through the two protected row helpers.
 */
using System;
using System.Net;
using System.Text;
using MivaVex.SecurityManager.Business.Alerts.Utils;

namespace MivaVex.SecurityManager.Business.Alerts.AlertDetails
{
    public abstract class AlertDetailsDataBase
    {
        public string PerformedBy { get; set; }
        public DateTime PerformedOn { get; set; }
        public string IpAddress { get; set; }
        public string Details { get; set; }

        public string GenerateHtml()
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append($"<tr><td><b>" +
                                 AlertMailUtils.TransformDetailsWithCustomMarkup(Details) + "</b></td></tr>");
            stringBuilder.Append(createHtmlPropertyRow("Performed by", AlertMailUtils.TransformUsername(PerformedBy)));
            // PerformedOn is printed with default DateTime formatting and labelled UTC without any
            // conversion, so it must already hold a UTC time.
            stringBuilder.Append(createHtmlPropertyRow("Performed on", $"{PerformedOn} UTC"));
            generateAdditionalHtml(stringBuilder);
            stringBuilder.Append("</p>");

            return stringBuilder.ToString();
        }

        protected string createHtmlPropertyRow(string propertyName, string propertyValue)
        {
            return $"<tr><td>{propertyName}: {propertyValue}</td></tr>";
        }

        /// <summary>
        /// Both the display text and the link are HTML-encoded. A null or empty link falls back to
        /// a plain row with the encoded text and no anchor.
        /// </summary>
        protected string createHtmlLinkPropertyRow(string propertyName, string propertyDisplayValue, string propertyLink)
        {
            var encodedDisplayValue = WebUtility.HtmlEncode(propertyDisplayValue);

            if (string.IsNullOrEmpty(propertyLink))
            {
                return createHtmlPropertyRow(propertyName, encodedDisplayValue);
            }

            var encodedLink = WebUtility.HtmlEncode(propertyLink);

            return $@"<tr>
                <td>
                    {propertyName}: <a href=""{encodedLink}"" style=""color:#25a7ef;"">{encodedDisplayValue}</a> <img src=""https://downloads.mivavex.com/point/email/v18/external.png"" width=""10"" height=""10"" />
                </td>
            </tr>";
        }

        protected abstract void generateAdditionalHtml(StringBuilder stringBuilder);
    }
}
