// Stand-in for IronPdf's PdfDocument (the README names it): writes the rendered lines as a small
// valid PDF 1.4 file (Helvetica text, one content stream a page, a cross-reference table).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace IronPdf
{
    /// <summary>
    /// Unlike IronPdf's PdfDocument, the writer here never reads SecuritySettings, so no owner
    /// password or permission limits reach the saved file.
    /// </summary>
    public class PdfDocument
    {
        public class PdfSecuritySettings
        {
            public enum PdfPrintSecrity
            {
                NoPrint,
                PrintLowQuality,
                FullPrintRights
            }

            public enum PdfEditSecurity
            {
                NoEdit,
                EditAll
            }

            public string OwnerPassword { get; set; }
            public bool AllowUserAnnotations { get; set; } = true;
            public bool AllowUserCopyPasteContent { get; set; } = true;
            public bool AllowUserFormData { get; set; } = true;
            public PdfPrintSecrity AllowUserPrinting { get; set; } = PdfPrintSecrity.FullPrintRights;
            public PdfEditSecurity AllowUserEdits { get; set; } = PdfEditSecurity.EditAll;
        }

        private const int FontSize = 10;
        private const int LineHeight = 13;
        private const int Margin = 40;

        private readonly List<string> _lines;
        private readonly int _width;
        private readonly int _height;
        private readonly string _footer;
        private readonly int _firstPageNumber;
        private readonly DateTime _created;
        private readonly List<HtmlStamp> _stamps = new List<HtmlStamp>();

        internal PdfDocument(List<string> lines, int width, int height, string footer, int firstPageNumber, DateTime created)
        {
            _lines = lines;
            _width = width;
            _height = height;
            _footer = footer;
            _firstPageNumber = firstPageNumber;
            _created = created;
        }

        public PdfSecuritySettings SecuritySettings { get; } = new PdfSecuritySettings();

        public byte[] BinaryData => write();

        /// <summary>
        /// IronPdf renders the stamp's HTML; here only its text is drawn, in 25-point Helvetica,
        /// turned by Rotation degrees, at a point taken from Left and Top.
        /// </summary>
        public void StampHTML(HtmlStamp stamp)
        {
            _stamps.Add(stamp);
        }

        public bool TrySaveAs(string filePath)
        {
            try
            {
                File.WriteAllBytes(filePath, BinaryData);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private List<List<string>> pages()
        {
            int perPage = Math.Max(1, (_height - 2 * Margin - 2 * LineHeight) / LineHeight);
            var pages = new List<List<string>>();
            for (int i = 0; i < _lines.Count; i += perPage)
            {
                pages.Add(_lines.Skip(i).Take(perPage).ToList());
            }
            if (pages.Count == 0)
            {
                pages.Add(new List<string>());
            }
            return pages;
        }

        /// <summary>
        /// Control characters and characters above 255 come out as '?', where IronPdf embeds fonts
        /// that can show them.
        /// </summary>
        private static string escape(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '(' || c == ')' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < 32 || c > 255)
                {
                    sb.Append('?');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private string content(List<string> lines, int pageNumber, int totalPages)
        {
            var sb = new StringBuilder();
            sb.Append("BT\n/F1 ").Append(FontSize).Append(" Tf\n").Append(LineHeight).Append(" TL\n");
            sb.Append(Margin).Append(' ').Append(_height - Margin).Append(" Td\n");
            foreach (string line in lines)
            {
                sb.Append('(').Append(escape(line)).Append(") '\n");
            }
            sb.Append("ET\n");
            // Only the placeholders {date}, {time}, {page} and {total-pages} are filled in, while
            // IronPdf's renderer knows more of them.
            if (!string.IsNullOrEmpty(_footer))
            {
                string footer = _footer
                    .Replace("{date}", _created.ToString("d", CultureInfo.InvariantCulture))
                    .Replace("{time}", _created.ToString("t", CultureInfo.InvariantCulture))
                    .Replace("{page}", pageNumber.ToString(CultureInfo.InvariantCulture))
                    .Replace("{total-pages}", totalPages.ToString(CultureInfo.InvariantCulture));
                sb.Append("BT\n/F1 8 Tf\n").Append(Margin).Append(' ').Append(Margin / 2).Append(" Td\n(").Append(escape(footer)).Append(") Tj\nET\n");
            }
            foreach (HtmlStamp stamp in _stamps)
            {
                double angle = stamp.Rotation * Math.PI / 180.0;
                string cos = Math.Cos(angle).ToString("0.####", CultureInfo.InvariantCulture);
                string sin = Math.Sin(angle).ToString("0.####", CultureInfo.InvariantCulture);
                int x = _width * stamp.Left / 200;
                int y = _height - _height * stamp.Top / 200;
                sb.Append("BT\n/F1 25 Tf\n").Append(cos).Append(' ').Append(sin).Append(' ')
                  .Append((-Math.Sin(angle)).ToString("0.####", CultureInfo.InvariantCulture)).Append(' ').Append(cos).Append(' ')
                  .Append(x).Append(' ').Append(y).Append(" Tm\n(").Append(escape(HtmlToPdf.TextOf(stamp.Html))).Append(") Tj\nET\n");
            }
            return sb.ToString();
        }

        private byte[] write()
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            List<List<string>> allPages = pages();
            var objects = new List<string>();
            // 1: catalog, 2: page tree, 3: font, then a page and its content for each page.
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            var kids = string.Join(" ", allPages.Select((p, i) => (4 + 2 * i) + " 0 R"));
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + allPages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < allPages.Count; i++)
            {
                string stream = content(allPages[i], _firstPageNumber + i, _firstPageNumber + allPages.Count - 1);
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + _width + " " + _height + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + latin1.GetByteCount(stream) + " >>\nstream\n" + stream + "endstream");
            }

            using (var output = new MemoryStream())
            {
                var offsets = new List<long>();
                Action<string> put = s => { byte[] b = latin1.GetBytes(s); output.Write(b, 0, b.Length); };
                put("%PDF-1.4\n");
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(output.Position);
                    put((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                }
                long xref = output.Position;
                var sb = new StringBuilder();
                sb.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
                foreach (long offset in offsets)
                {
                    sb.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                }
                sb.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
                put(sb.ToString());
                return output.ToArray();
            }
        }
    }
}
