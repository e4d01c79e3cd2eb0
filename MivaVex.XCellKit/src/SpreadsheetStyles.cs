/*
 * Collects fonts, fills and cell formats into lists whose positions are their ids. Each list has a
 * dictionary from a text key to that id, so a repeated look reuses its entry. The constructor
 * seeds what every stylesheet starts with: font 0, fills 0 and 1, and cell format 0. GetStyleIndex
 * is called for each cell while the worksheets are written, and it registers the cell's font and
 * fill on the way. ToStylesheet is called after the cells are written and copies the lists into
 * the stylesheet part.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;

namespace MivaVex.XCellKit
{
    /// <summary>
    /// The workbook's stylesheet, gathered while its cells are written: each distinct look of a
    /// cell (font, font colour, fill, alignment, wrapping) is one cell format.
    /// </summary>
    internal class SpreadsheetStyles
    {
        /// <summary>
        /// Each list's position is the id that cell formats and cells refer to, and each dictionary
        /// maps a key to that position; entries are only appended, so ids handed out stay valid.
        /// </summary>
        private readonly List<OpenXmlElement> _fonts = new List<OpenXmlElement>();
        private readonly Dictionary<string, uint> _fontIds = new Dictionary<string, uint>();
        private readonly List<OpenXmlElement> _fills = new List<OpenXmlElement>();
        private readonly Dictionary<string, uint> _fillIds = new Dictionary<string, uint>();
        private readonly List<OpenXmlElement> _cellFormats = new List<OpenXmlElement>();
        private readonly Dictionary<string, uint> _cellFormatIds = new Dictionary<string, uint>();

        public SpreadsheetStyles()
        {
            // Registers Calibri 11 with no colour as font 0, so a cell with no font and no colour
            // gets font 0.
            getFontId(null, null);
            // Fills 0 and 1 are fixed here and the fill dictionary stays empty, so getFillId hands
            // out ids from 2 on.
            _fills.Add(new Fill(new PatternFill() { PatternType = PatternValues.None }));
            _fills.Add(new Fill(new PatternFill() { PatternType = PatternValues.Gray125 }));
            _cellFormats.Add(new CellFormat() { FontId = 0, FillId = 0, BorderId = 0, FormatId = 0 });
            _cellFormatIds[""] = 0;
        }

        /// <summary>
        /// The index of the cell format of this look; 0, the default format, where nothing is set.
        /// </summary>
        public uint GetStyleIndex(Font font, Color? foregroundColor, Color? backgroundColor, HorizontalAligment alignment, bool wrapText)
        {
            // Font and fill are registered first because the format's key is built from their ids.
            var fontId = getFontId(font, foregroundColor);
            var fillId = getFillId(backgroundColor);
            // Only the default look without wrapping maps to format 0; SpreadsheetCell wraps by
            // default, so a plain cell still gets a format of its own.
            if (fontId == 0 && fillId == 0 && alignment == HorizontalAligment.General && !wrapText)
            {
                return 0;
            }

            // A plain wrapped cell gives the key 0|0|General|True and, the first time, format id
            // 1.
            var key = $"{fontId}|{fillId}|{alignment}|{wrapText}";
            if (_cellFormatIds.TryGetValue(key, out var id))
            {
                return id;
            }

            // ApplyAlignment is set on every new format since each one carries an alignment
            // element, if only for wrapping.
            var cellFormat = new CellFormat()
            {
                FontId = fontId,
                FillId = fillId,
                BorderId = 0,
                FormatId = 0,
                ApplyFont = fontId != 0,
                ApplyFill = fillId != 0,
                ApplyAlignment = true
            };
            var cellAlignment = new Alignment() { WrapText = wrapText };
            // General adds no Horizontal attribute, leaving the alignment to the spreadsheet
            // application.
            if (alignment == HorizontalAligment.Center)
            {
                cellAlignment.Horizontal = HorizontalAlignmentValues.Center;
            }
            cellFormat.Append(cellAlignment);

            // The new format's id is its position, taken before it is added.
            id = (uint)_cellFormats.Count;
            _cellFormats.Add(cellFormat);
            _cellFormatIds[key] = id;
            return id;
        }

        public Stylesheet ToStylesheet()
        {
            // Nodes are deep-cloned because an OpenXML element can have only one parent, so the
            // stored ones stay unattached. Every format uses border 0, the single empty border.
            return new Stylesheet(
                new Fonts(_fonts.ConvertAll(x => x.CloneNode(true))) { Count = (uint)_fonts.Count },
                new Fills(_fills.ConvertAll(x => x.CloneNode(true))) { Count = (uint)_fills.Count },
                new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder())) { Count = 1 },
                new CellStyleFormats(new CellFormat() { FontId = 0, FillId = 0, BorderId = 0 }) { Count = 1 },
                new CellFormats(_cellFormats.ConvertAll(x => x.CloneNode(true))) { Count = (uint)_cellFormats.Count },
                new CellStyles(new CellStyle() { Name = "Normal", FormatId = 0, BuiltinId = 0 }) { Count = 1 });
        }

        /// <summary>
        /// Gives the colour as alpha, red, green and blue in two hex digits each; Color.Red gives
        /// FFFF0000.
        /// </summary>
        public static string ToRgb(Color color)
        {
            return $"{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        private uint getFontId(Font font, Color? color)
        {
            // A null font stands for Calibri 11 without bold, italic or underline;
            // OriginalFontName is preferred, so the name asked for is written rather than a
            // substitute.
            var name = font == null ? "Calibri" : (font.OriginalFontName ?? font.Name);
            var size = font == null ? 11d : font.SizeInPoints;
            var bold = font != null && font.Bold;
            var italic = font != null && font.Italic;
            var underline = font != null && font.Underline;
            // The key covers every attribute written, so equal fonts share an id; a 10 pt bold red
            // Arial gives Arial|10|True|False|False|FFFF0000.
            var key = $"{name}|{size}|{bold}|{italic}|{underline}|{(color.HasValue ? ToRgb(color.Value) : "")}";
            if (_fontIds.TryGetValue(key, out var id))
            {
                return id;
            }

            // The children keep the order the schema gives: b, i, u, sz, color, name.
            var fontElement = new DocumentFormat.OpenXml.Spreadsheet.Font();
            if (bold)
            {
                fontElement.Append(new Bold());
            }
            if (italic)
            {
                fontElement.Append(new Italic());
            }
            if (underline)
            {
                fontElement.Append(new Underline());
            }
            fontElement.Append(new FontSize() { Val = size });
            if (color.HasValue)
            {
                fontElement.Append(new DocumentFormat.OpenXml.Spreadsheet.Color() { Rgb = ToRgb(color.Value) });
            }
            fontElement.Append(new FontName() { Val = name });

            id = (uint)_fonts.Count;
            _fonts.Add(fontElement);
            _fontIds[key] = id;
            return id;
        }

        private uint getFillId(Color? color)
        {
            // No background colour means fill 0, no fill.
            if (!color.HasValue)
            {
                return 0;
            }

            // Fills are keyed by their ARGB text alone.
            var rgb = ToRgb(color.Value);
            if (_fillIds.TryGetValue(rgb, out var id))
            {
                return id;
            }

            id = (uint)_fills.Count;
            // A solid pattern whose foreground colour is the cell's background colour.
            _fills.Add(new Fill(new PatternFill(
                new ForegroundColor() { Rgb = rgb },
                new BackgroundColor() { Indexed = 64 })
            { PatternType = PatternValues.Solid }));
            _fillIds[rgb] = id;
            return id;
        }
    }
}
