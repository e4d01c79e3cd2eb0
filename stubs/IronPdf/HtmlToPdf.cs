// Stand-in for IronPdf's HtmlToPdf renderer (the README names it): it lays out the text of the
// HTML, without its markup, on A4 pages of a small PDF, with the footer's text on each page.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Net;

namespace IronPdf
{
    /// <summary>
    /// Unlike IronPdf, which lays the page out with a browser engine, this renderer keeps no
    /// styles, images or tables and wraps each paragraph at 110 characters, breaking at the last
    /// space where there is one.
    /// </summary>
    public class HtmlToPdf
    {
        public PdfPrintOptions PrintOptions { get; } = new PdfPrintOptions();

        public PdfDocument RenderHtmlAsPdf(string html)
        {
            bool landscape = PrintOptions.PaperOrientation == PdfPrintOptions.PdfPaperOrientation.Landscape;
            string footer = PrintOptions.Footer == null ? null : TextOf(PrintOptions.Footer.HtmlFragment);
            return new PdfDocument(Lines(TextOf(html)), landscape ? 842 : 595, landscape ? 595 : 842, footer, PrintOptions.FirstPageNumber, DateTime.Now);
        }

        internal static string TextOf(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }
            string text = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/tr|/h\d|/li|/table)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</t[dh]>", " ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @"[ \t\r\f\v]+", " ");
            text = Regex.Replace(text, @" *\n[ \n]*", "\n");
            return text.Trim();
        }

        private static List<string> Lines(string text)
        {
            const int maxChars = 110;
            var lines = new List<string>();
            foreach (string paragraph in text.Split('\n'))
            {
                string rest = paragraph;
                while (rest.Length > maxChars)
                {
                    int cut = rest.LastIndexOf(' ', maxChars);
                    if (cut <= 0)
                    {
                        cut = maxChars;
                    }
                    lines.Add(rest.Substring(0, cut));
                    rest = rest.Substring(cut).TrimStart();
                }
                lines.Add(rest);
            }
            return lines;
        }
    }
}
