// Stand-in for the commercial Excel library (AdvanceSoftware ExcelCreator): the cell object, its
// attributes and the enums CsvToExcelV (001) uses. Everything is written through ClosedXML.
using System;
using ClosedXML.Excel;

namespace AdvanceSoftware.ExcelCreator
{
    public enum FontStyle
    {
        FontStyle_None, FontStyle_Bold, FontStyle_Italic, FontStyle_StrikeThrough,
        FontStyle_Superscript, FontStyle_Subscript, FontStyle_BoldItalic
    }

    public enum FontULine
    {
        FontULine_None, FontULine_Single, FontULine_Double
    }

    public enum Pattern
    {
        Pattern_Solid, Pattern_Gray75, Pattern_Gray50, Pattern_Gray25, Pattern_Horizontal,
        Pattern_Vertical, Pattern_Down, Pattern_Up, Pattern_Checker, Pattern_SemiGray75,
        Pattern_LightHorizontal, Pattern_LightVertical, Pattern_LightDown, Pattern_LightUp,
        Pattern_Grid, Pattern_CrissCross, Pattern_Gray16, Pattern_Gray8, Pattern_Gray
    }

    public enum HorizontalAlignment
    {
        HorizontalAlignment_General, HorizontalAlignment_Left, HorizontalAlignment_Center,
        HorizontalAlignment_Right, HorizontalAlignment_Fill, HorizontalAlignment_Justify,
        HorizontalAlignment_CenterAcrossSelection, HorizontalAlignment_Distibuted
    }

    public enum VerticalAlignment
    {
        VerticalAlignment_Bottom, VerticalAlignment_Top, VerticalAlignment_Center,
        VerticalAlignment_Justify, VerticalAlignment_Distibuted
    }

    // Listed by the caller only; nothing here sets it.
    public enum Orientation
    {
        Orientation_Horiz, Orientation_Vert, Orientation_Up, Orientation_Down
    }

    public enum BorderStyle
    {
        Line_None, Line_Continuous, Line_Dash, Line_Dot, Line_DashDot, Line_DashDotDot,
        Line_Slant, Line_Double, Line_Medium, Line_MediumDash, Line_MediumDashDot,
        Line_MediumDashDotDot, Line_MediumSlant, Line_Thick
    }

    // Values are Excel's indexed palette numbers; xlAutomatic means no colour of its own.
    public enum xlColor
    {
        xlAutomatic = -1,
        xlBlack = 1, xlWhite = 2, xlRed = 3, xlGreen = 4, xlBlue = 5, xlYellow = 6, xlMagenta = 7, xlCyan = 8,
        xlColor16 = 16, xlColor17, xlColor18, xlColor19, xlColor20, xlColor21, xlColor22, xlColor23,
        xlColor24, xlColor25, xlColor26, xlColor27, xlColor28, xlColor29, xlColor30, xlColor31,
        xlColor32, xlColor33, xlColor34, xlColor35, xlColor36, xlColor37, xlColor38, xlColor39,
        xlColor40, xlColor41, xlColor42, xlColor43, xlColor44, xlColor45, xlColor46, xlColor47,
        xlColor48, xlColor49, xlColor50, xlColor51, xlColor52, xlColor53, xlColor54, xlColor55,
        xlColor56, xlColor57, xlColor58, xlColor59, xlColor60, xlColor61, xlColor62, xlColor63
    }

    public enum CellClearMode
    {
        CellClearMode_ValueOnly, CellClearMode_FormatOnly, CellClearMode_All
    }

    // A cell or a range of cells of the current sheet, as XlsxCreator.Pos returns it.
    public class Cell
    {
        private readonly IXLWorksheet sheet;
        private readonly IXLRange range;

        internal Cell(IXLWorksheet sheet, IXLRange range)
        {
            this.sheet = sheet;
            this.range = range;
        }

        public CellAttr Attr
        {
            get { return new CellAttr(range); }
        }

        // Text, kept as text even when it looks like a number.
        public string Str
        {
            get { return range.FirstCell().GetString(); }
            set
            {
                foreach (IXLCell c in range.Cells(false))
                {
                    if (string.IsNullOrEmpty(value))
                        c.Clear(XLClearOptions.Contents);
                    else
                    {
                        c.SetValue(value);
                        c.DataType = XLDataType.Text;
                    }
                }
            }
        }

        public double Double
        {
            get { return range.FirstCell().GetDouble(); }
            set
            {
                foreach (IXLCell c in range.Cells(false))
                    c.SetValue(value);
            }
        }

        // Width in characters of the columns of this cell or range.
        public double ColWidth
        {
            get { return sheet.Column(range.RangeAddress.FirstAddress.ColumnNumber).Width; }
            set
            {
                sheet.Columns(range.RangeAddress.FirstAddress.ColumnNumber, range.RangeAddress.LastAddress.ColumnNumber).Width = value;
            }
        }

        public void Clear(CellClearMode mode)
        {
            switch (mode)
            {
                case CellClearMode.CellClearMode_ValueOnly:
                    range.Clear(XLClearOptions.Contents);
                    break;
                case CellClearMode.CellClearMode_FormatOnly:
                    range.Clear(XLClearOptions.AllFormats);
                    break;
                default:
                    range.Clear(XLClearOptions.All);
                    break;
            }
        }
    }

    // Formatting of a cell or range; each member sets what its name says.
    public class CellAttr
    {
        private readonly IXLRange range;

        internal CellAttr(IXLRange range)
        {
            this.range = range;
        }

        private IXLStyle Style
        {
            get { return range.Style; }
        }

        // Indexed palette colour; automatic is Excel's system foreground (index 64).
        private static XLColor ToColor(xlColor color)
        {
            return XLColor.FromIndex(color == xlColor.xlAutomatic ? 64 : (int)color);
        }

        public string FontName
        {
            set { Style.Font.FontName = value; }
        }

        public xlColor FontColor2
        {
            set { Style.Font.FontColor = ToColor(value); }
        }

        public FontStyle FontStyle
        {
            set
            {
                Style.Font.Bold = value == FontStyle.FontStyle_Bold || value == FontStyle.FontStyle_BoldItalic;
                Style.Font.Italic = value == FontStyle.FontStyle_Italic || value == FontStyle.FontStyle_BoldItalic;
                Style.Font.Strikethrough = value == FontStyle.FontStyle_StrikeThrough;
                if (value == FontStyle.FontStyle_Superscript)
                    Style.Font.VerticalAlignment = XLFontVerticalTextAlignmentValues.Superscript;
                else if (value == FontStyle.FontStyle_Subscript)
                    Style.Font.VerticalAlignment = XLFontVerticalTextAlignmentValues.Subscript;
                else
                    Style.Font.VerticalAlignment = XLFontVerticalTextAlignmentValues.Baseline;
            }
        }

        public FontULine FontULine
        {
            set
            {
                if (value == FontULine.FontULine_Single)
                    Style.Font.Underline = XLFontUnderlineValues.Single;
                else if (value == FontULine.FontULine_Double)
                    Style.Font.Underline = XLFontUnderlineValues.Double;
                else
                    Style.Font.Underline = XLFontUnderlineValues.None;
            }
        }

        public double FontPoint
        {
            set { Style.Font.FontSize = value; }
        }

        // The fill pattern. A solid fill with no colour is no fill: BackColor2 gives the colour.
        public Pattern Pattern
        {
            set
            {
                XLFillPatternValues p = ToPattern(value);
                if (p == XLFillPatternValues.Solid && Style.Fill.PatternType == XLFillPatternValues.None)
                    return;
                Style.Fill.PatternType = p;
            }
        }

        // The background colour. With a solid pattern it fills the cell; xlAutomatic leaves the
        // cell without a solid fill.
        public xlColor BackColor2
        {
            set
            {
                if (value == xlColor.xlAutomatic)
                {
                    if (Style.Fill.PatternType == XLFillPatternValues.Solid)
                        Style.Fill.PatternType = XLFillPatternValues.None;
                    return;
                }
                XLFillPatternValues p = Style.Fill.PatternType;
                if (p == XLFillPatternValues.None)
                    p = XLFillPatternValues.Solid;
                Style.Fill.BackgroundColor = ToColor(value);
                Style.Fill.PatternType = p;
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            set
            {
                switch (value)
                {
                    case VerticalAlignment.VerticalAlignment_Top: Style.Alignment.Vertical = XLAlignmentVerticalValues.Top; break;
                    case VerticalAlignment.VerticalAlignment_Center: Style.Alignment.Vertical = XLAlignmentVerticalValues.Center; break;
                    case VerticalAlignment.VerticalAlignment_Justify: Style.Alignment.Vertical = XLAlignmentVerticalValues.Justify; break;
                    case VerticalAlignment.VerticalAlignment_Distibuted: Style.Alignment.Vertical = XLAlignmentVerticalValues.Distributed; break;
                    default: Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom; break;
                }
            }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            set
            {
                switch (value)
                {
                    case HorizontalAlignment.HorizontalAlignment_Left: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left; break;
                    case HorizontalAlignment.HorizontalAlignment_Center: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center; break;
                    case HorizontalAlignment.HorizontalAlignment_Right: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right; break;
                    case HorizontalAlignment.HorizontalAlignment_Fill: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Fill; break;
                    case HorizontalAlignment.HorizontalAlignment_Justify: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Justify; break;
                    case HorizontalAlignment.HorizontalAlignment_CenterAcrossSelection: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.CenterContinuous; break;
                    case HorizontalAlignment.HorizontalAlignment_Distibuted: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Distributed; break;
                    default: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.General; break;
                }
            }
        }

        // Number format string; an empty one leaves the format as it is (General).
        public string Format
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Style.NumberFormat.Format = value;
            }
        }

        public bool MergeCells
        {
            set
            {
                if (value)
                    range.Merge();
                else
                    range.Unmerge();
            }
        }

        // Diagonal from top left to bottom right (rising to the left).
        public void LineLeftUp(BorderStyle style, xlColor color)
        {
            SetDiagonal(style, color, false);
        }

        // Diagonal from bottom left to top right (rising to the right).
        public void LineRightUp(BorderStyle style, xlColor color)
        {
            SetDiagonal(style, color, true);
        }

        public void LineTop(BorderStyle style, xlColor color)
        {
            Style.Border.TopBorder = ToBorder(style);
            Style.Border.TopBorderColor = ToColor(color);
        }

        public void LineBottom(BorderStyle style, xlColor color)
        {
            Style.Border.BottomBorder = ToBorder(style);
            Style.Border.BottomBorderColor = ToColor(color);
        }

        public void LineLeft(BorderStyle style, xlColor color)
        {
            Style.Border.LeftBorder = ToBorder(style);
            Style.Border.LeftBorderColor = ToColor(color);
        }

        public void LineRight(BorderStyle style, xlColor color)
        {
            Style.Border.RightBorder = ToBorder(style);
            Style.Border.RightBorderColor = ToColor(color);
        }

        // Excel keeps one style for both diagonals, so the last one set wins.
        private void SetDiagonal(BorderStyle style, xlColor color, bool up)
        {
            IXLBorder b = Style.Border;
            if (style == BorderStyle.Line_None)
            {
                if (up)
                    b.DiagonalUp = false;
                else
                    b.DiagonalDown = false;
                if (!b.DiagonalUp && !b.DiagonalDown)
                    b.DiagonalBorder = XLBorderStyleValues.None;
                return;
            }
            if (up)
                b.DiagonalUp = true;
            else
                b.DiagonalDown = true;
            b.DiagonalBorder = ToBorder(style);
            b.DiagonalBorderColor = ToColor(color);
        }

        private static XLBorderStyleValues ToBorder(BorderStyle style)
        {
            switch (style)
            {
                case BorderStyle.Line_Continuous: return XLBorderStyleValues.Thin;
                case BorderStyle.Line_Dash: return XLBorderStyleValues.Dashed;
                case BorderStyle.Line_Dot: return XLBorderStyleValues.Dotted;
                case BorderStyle.Line_DashDot: return XLBorderStyleValues.DashDot;
                case BorderStyle.Line_DashDotDot: return XLBorderStyleValues.DashDotDot;
                case BorderStyle.Line_Slant: return XLBorderStyleValues.SlantDashDot;
                case BorderStyle.Line_Double: return XLBorderStyleValues.Double;
                case BorderStyle.Line_Medium: return XLBorderStyleValues.Medium;
                case BorderStyle.Line_MediumDash: return XLBorderStyleValues.MediumDashed;
                case BorderStyle.Line_MediumDashDot: return XLBorderStyleValues.MediumDashDot;
                case BorderStyle.Line_MediumDashDotDot: return XLBorderStyleValues.MediumDashDotDot;
                case BorderStyle.Line_MediumSlant: return XLBorderStyleValues.SlantDashDot;
                case BorderStyle.Line_Thick: return XLBorderStyleValues.Thick;
                default: return XLBorderStyleValues.None;
            }
        }

        private static XLFillPatternValues ToPattern(Pattern pattern)
        {
            switch (pattern)
            {
                case Pattern.Pattern_Gray75: return XLFillPatternValues.DarkGray;
                case Pattern.Pattern_Gray50: return XLFillPatternValues.MediumGray;
                case Pattern.Pattern_Gray25: return XLFillPatternValues.LightGray;
                case Pattern.Pattern_Horizontal: return XLFillPatternValues.DarkHorizontal;
                case Pattern.Pattern_Vertical: return XLFillPatternValues.DarkVertical;
                case Pattern.Pattern_Down: return XLFillPatternValues.DarkDown;
                case Pattern.Pattern_Up: return XLFillPatternValues.DarkUp;
                case Pattern.Pattern_Checker: return XLFillPatternValues.DarkGrid;
                case Pattern.Pattern_SemiGray75: return XLFillPatternValues.DarkTrellis;
                case Pattern.Pattern_LightHorizontal: return XLFillPatternValues.LightHorizontal;
                case Pattern.Pattern_LightVertical: return XLFillPatternValues.LightVertical;
                case Pattern.Pattern_LightDown: return XLFillPatternValues.LightDown;
                case Pattern.Pattern_LightUp: return XLFillPatternValues.LightUp;
                case Pattern.Pattern_Grid: return XLFillPatternValues.LightGrid;
                case Pattern.Pattern_CrissCross: return XLFillPatternValues.LightTrellis;
                case Pattern.Pattern_Gray16: return XLFillPatternValues.Gray125;
                case Pattern.Pattern_Gray8: return XLFillPatternValues.Gray0625;
                case Pattern.Pattern_Gray: return XLFillPatternValues.MediumGray;
                default: return XLFillPatternValues.Solid;
            }
        }
    }
}
