/*
 * Shared fonts and colors for report exports, grouped by use: titles and sections, spreadsheet
 * cells and headers, detail tables, headings one to four, table rows and lines, and colors for
 * cell icons and activity states. Every member is static readonly, so each Font and Color is
 * created once, when the class is first used, and the same instance is then reused by every
 * caller.
 */
using System.Drawing;

namespace MivaVex.SecurityManager.Business.Reports.Export
{
    public class ExportConstants
    {
        public static readonly Font TitleFont = new Font("Calibri", 26, FontStyle.Regular);
        public static readonly Font SectionFont = new Font("Calibri", 24, FontStyle.Regular);
        /// <summary>
        /// Color.FromArgb with three arguments takes red, green and blue components and gives a
        /// fully opaque color.
        /// </summary>
        public static readonly Color TitleColor = Color.FromArgb(247, 150, 70);
        public static readonly Color DefaultTextColor = Color.FromArgb(130, 130, 130);

        public static readonly Font DefaultXlsxCellFont = new Font("Calibri", 11, FontStyle.Regular);
        public static readonly Font DefaultXlsxCellItalic = new Font("Calibri", 11, FontStyle.Italic);
        public static readonly Color XlsxTableHeaderBackgroundColor = Color.FromArgb(91, 155, 213);

        public static readonly Color DetailTableHeaderColor = Color.FromArgb(166, 166, 166);
        public static readonly Color DetailKeyCellColor = Color.FromArgb(254, 245, 236);

        public static readonly Font DetailHeaderFont = new Font("Calibri", 11, FontStyle.Bold);

        public static readonly Font FarmNameFont = new Font("Calibri", 12, FontStyle.Regular);
        public static readonly Color FarmNameColor = Color.White;

        public static readonly Font DateCreatedFont = new Font("Calibri", 12, FontStyle.Regular);
        public static readonly Color DateCreatedColor = Color.White;

        public static readonly Font Heading1Font = new Font("Calibri", 14, FontStyle.Bold);
        /// <summary>
        /// Headings two to four get the regular style because only the family and size are passed,
        /// so heading one is the only bold heading.
        /// </summary>
        public static readonly Font Heading2Font = new Font("Calibri", 14);
        public static readonly Font Heading3Font = new Font("Calibri", 14);
        public static readonly Font Heading4Font = new Font("Calibri", 14);

        /// <summary>
        /// Heading one and heading two get background fills, while headings three and four get
        /// border colors instead.
        /// </summary>
        public static readonly Color Heading1Color = Color.White;
        public static readonly Color Heading2Color = Color.Black;
        public static readonly Color Heading3Color = Color.FromArgb(36, 63, 96);
        public static readonly Color Heading4Color = Color.FromArgb(54, 95, 145);
        public static readonly Color Heading1BackGround = Color.FromArgb(79, 129, 189);
        public static readonly Color Heading2BackGround = Color.FromArgb(219, 229, 241);
        public static readonly Color Heading3BorderColor = Color.FromArgb(79, 129, 189);
        public static readonly Color Heading4BorderColor = Color.FromArgb(79, 129, 189);


        public static readonly Font CellFont = new Font("Segoe UI", 10);

        /// <summary>
        /// TableHeaderBackColor holds the same RGB values as ReportThrottledMessageForeColor, but
        /// the two are separate fields, so changing one leaves the other as it is.
        /// </summary>
        public static readonly Color TableHeaderBackColor = Color.FromArgb(247, 148, 40);
        public static readonly Color TableHeaderForeColor = Color.White;

        public static readonly Color TableIdentityRowBackColor = Color.FromArgb(211, 223, 238);
        public static readonly Font TableIdentityRowFont = new Font("Segoe UI", 11, FontStyle.Bold);

        public static readonly Font TablePropertyCellFont = new Font("Segoe UI", 10, FontStyle.Bold);
        public static readonly Font TableHeaderFont = new Font("Calibri", 11, FontStyle.Bold);

        public static readonly Color LegendTextColor = Color.LightGray;

        public static readonly Color TableOddRowBackColor = Color.FromArgb(246, 250, 255);
        public static readonly Color TableLinesColor = Color.FromArgb(156, 194, 228);

        /// <summary>
        /// MatrixRowFont borrows its family from DefaultXlsxCellFont, so it follows that font if
        /// the family changes there, while its size and style are fixed here.
        /// </summary>
        public static readonly Font MatrixRowFont = new Font(DefaultXlsxCellFont.FontFamily, 11, FontStyle.Regular);


        //Cell Icon Texts and Colors
        public static readonly Color BooleanPropertyForeColor = Color.FromArgb(242, 149, 60);
        public static readonly Color ReportThrottledMessageForeColor = Color.FromArgb(247, 148, 40);
        
        /// <summary>
        /// These three colors cover the unused, keep-until and used activity states.
        /// </summary>
        public static readonly Color ActivityUnUsedForeColor = Color.FromArgb(202, 202, 202);
        public static readonly Color ActivityKeepUntilForecolor = Color.FromArgb(254, 214, 16);
        public static readonly Color ActivityUsedForeColor = Color.FromArgb(141, 187, 88);
    }
}
