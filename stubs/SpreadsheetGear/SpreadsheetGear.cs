// Stand-in for SpreadsheetGear: the workbook calls the Summary and League table e-mails make, written as a real .xls by NPOI (HSSF).
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace SpreadsheetGear
{
    // Numbered as NPOI's HorizontalAlignment and VerticalAlignment.
    public enum HAlign { Left = 1, Center = 2, Right = 3 }
    public enum VAlign { Center = 1 }
    public enum FileFormat { Excel8 }

    public struct Color
    {
        public byte R { get; private set; }
        public byte G { get; private set; }
        public byte B { get; private set; }

        public static Color FromArgb(int red, int green, int blue)
        {
            return new Color { R = (byte)red, G = (byte)green, B = (byte)blue };
        }
    }

    public static class Factory
    {
        public static IWorkbook GetWorkbook()
        {
            var book = new HSSFWorkbook();
            book.CreateSheet("Sheet1");
            return new Workbook(book);
        }
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        void SaveAs(string filename, FileFormat fileFormat);
        void Close();
    }

    public interface IWorksheets
    {
        IWorksheet this[string name] { get; }
    }

    public interface IWorksheet
    {
        IRange Cells { get; }
    }

    public interface IRange
    {
        IRange this[string address] { get; }
        object Value { set; }
        HAlign HorizontalAlignment { set; }
        VAlign VerticalAlignment { set; }
        IInterior Interior { get; }
        IFont Font { get; }
        IRange Columns { get; }
        double ColumnWidth { set; }
        void Merge();
        void AutoFit();
    }

    public interface IInterior
    {
        Color Color { set; }
    }

    public interface IFont
    {
        double Size { get; set; }
        bool Bold { set; }
        Color Color { set; }
    }

    class Workbook : IWorkbook, IWorksheets
    {
        internal readonly HSSFWorkbook Book;
        readonly Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
        short freeColor = 0x3F;

        internal Workbook(HSSFWorkbook book)
        {
            Book = book;
        }

        public IWorksheets Worksheets { get { return this; } }

        public IWorksheet this[string name]
        {
            get
            {
                ISheet sheet = Book.GetSheet(name);
                return sheet == null ? null : new Worksheet(this, sheet);
            }
        }

        /// <summary>
        /// The format argument is ignored and the file is always written as a .xls by NPOI.
        /// </summary>
        public void SaveAs(string filename, FileFormat fileFormat)
        {
            using (var file = new FileStream(filename, FileMode.Create, FileAccess.Write))
                Book.Write(file);
        }

        public void Close()
        {
            Book.Close();
        }

        internal short ColorIndex(Color color)
        {
            HSSFPalette palette = Book.GetCustomPalette();
            var known = palette.FindColor(color.R, color.G, color.B);
            if (known != null)
                return known.Indexed;
            palette.SetColorAtIndex(freeColor, color.R, color.G, color.B);
            return freeColor--;
        }

        // The style like `old` with the given changes; equal styles are shared (a .xls holds about 4000).
        internal ICellStyle Restyle(ICellStyle old, HAlign? hAlign = null, VAlign? vAlign = null, Color? fill = null,
            double? size = null, bool? bold = null, Color? fontColor = null)
        {
            var font = old.GetFont(Book);
            short height = size.HasValue ? (short)Math.Round(size.Value * 20) : (short)font.FontHeight;
            bool isBold = bold ?? font.IsBold;
            short color = fontColor.HasValue ? ColorIndex(fontColor.Value) : font.Color;
            var newFont = Book.FindFont(isBold, color, height, font.FontName, font.IsItalic, font.IsStrikeout, font.TypeOffset, font.Underline);
            if (newFont == null)
            {
                newFont = Book.CreateFont();
                newFont.FontName = font.FontName;
                newFont.FontHeight = height;
                newFont.IsBold = isBold;
                newFont.Color = color;
            }
            var alignment = hAlign.HasValue ? (HorizontalAlignment)hAlign.Value : old.Alignment;
            var vertical = vAlign.HasValue ? (VerticalAlignment)vAlign.Value : old.VerticalAlignment;
            short fillColor = fill.HasValue ? ColorIndex(fill.Value) : old.FillPattern == FillPattern.NoFill ? (short)-1 : old.FillForegroundColor;
            string key = string.Join("|", alignment, vertical, fillColor, newFont.Index);
            ICellStyle style;
            if (!styles.TryGetValue(key, out style))
            {
                style = Book.CreateCellStyle();
                style.Alignment = alignment;
                style.VerticalAlignment = vertical;
                if (fillColor >= 0)
                {
                    style.FillForegroundColor = fillColor;
                    style.FillPattern = FillPattern.SolidForeground;
                }
                style.SetFont(newFont);
                styles[key] = style;
            }
            return style;
        }
    }

    class Worksheet : IWorksheet
    {
        readonly Workbook workbook;
        readonly ISheet sheet;

        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            this.workbook = workbook;
            this.sheet = sheet;
        }

        // The whole sheet, as far as a .xls reaches.
        public IRange Cells { get { return new Range(workbook, sheet, 0, 0, 65535, 255); } }
    }

    class Range : IRange, IInterior, IFont
    {
        readonly Workbook workbook;
        readonly ISheet sheet;
        readonly int firstRow, firstColumn, lastRow, lastColumn;

        internal Range(Workbook workbook, ISheet sheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            this.workbook = workbook;
            this.sheet = sheet;
            this.firstRow = firstRow;
            this.firstColumn = firstColumn;
            this.lastRow = lastRow;
            this.lastColumn = lastColumn;
        }

        // "A1" or "A1:D1", counted from this range's top left cell.
        public IRange this[string address]
        {
            get
            {
                CellRangeAddress area = CellRangeAddress.ValueOf(address);
                return new Range(workbook, sheet, firstRow + area.FirstRow, firstColumn + area.FirstColumn,
                    firstRow + area.LastRow, firstColumn + area.LastColumn);
            }
        }

        public object Value
        {
            set
            {
                foreach (ICell cell in EachCell())
                {
                    if (value == null || value is string)
                        cell.SetCellValue((string)value);
                    else
                        cell.SetCellValue(Convert.ToDouble(value));
                }
            }
        }

        public HAlign HorizontalAlignment
        {
            set { Restyle(cell => workbook.Restyle(cell.CellStyle, hAlign: value)); }
        }

        public VAlign VerticalAlignment
        {
            set { Restyle(cell => workbook.Restyle(cell.CellStyle, vAlign: value)); }
        }

        public IInterior Interior { get { return this; } }

        Color IInterior.Color
        {
            set { Restyle(cell => workbook.Restyle(cell.CellStyle, fill: value)); }
        }

        public IFont Font { get { return this; } }

        double IFont.Size
        {
            get { return Style.GetFont(workbook.Book).FontHeightInPoints; }
            set { Restyle(cell => workbook.Restyle(cell.CellStyle, size: value)); }
        }

        bool IFont.Bold
        {
            set { Restyle(cell => workbook.Restyle(cell.CellStyle, bold: value)); }
        }

        Color IFont.Color
        {
            set { Restyle(cell => workbook.Restyle(cell.CellStyle, fontColor: value)); }
        }

        public IRange Columns { get { return new Range(workbook, sheet, 0, firstColumn, 65535, lastColumn); } }

        // In characters, as the sheet keeps it in 1/256 of a character.
        public double ColumnWidth
        {
            set
            {
                for (int column = firstColumn; column <= lastColumn; column++)
                    sheet.SetColumnWidth(column, (int)Math.Round(value * 256));
            }
        }

        public void Merge()
        {
            if (firstRow != lastRow || firstColumn != lastColumn)
                sheet.AddMergedRegion(new CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn));
        }

        public void AutoFit()
        {
            for (int column = firstColumn; column <= lastColumn; column++)
                sheet.AutoSizeColumn(column);
        }

        ICellStyle Style { get { return Cell(firstRow, firstColumn).CellStyle; } }

        void Restyle(Func<ICell, ICellStyle> style)
        {
            foreach (ICell cell in EachCell())
                cell.CellStyle = style(cell);
        }

        IEnumerable<ICell> EachCell()
        {
            for (int row = firstRow; row <= lastRow; row++)
                for (int column = firstColumn; column <= lastColumn; column++)
                    yield return Cell(row, column);
        }

        ICell Cell(int row, int column)
        {
            IRow sheetRow = sheet.GetRow(row) ?? sheet.CreateRow(row);
            return sheetRow.GetCell(column) ?? sheetRow.CreateCell(column);
        }
    }
}
