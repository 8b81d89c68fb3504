// Stand-in for the commercial Excel library (AdvanceSoftware ExcelCreator) that CsvToExcelV (001)
// calls. That library cannot be had here, so this writes the .xlsx through ClosedXML instead.
// Only the members CsvToExcelV uses are here. Columns and rows are 0-based, as the callers give them.
using System;
using ClosedXML.Excel;

namespace AdvanceSoftware.ExcelCreator.Xlsx
{
    public enum xlsxVersion
    {
        Version2007
    }

    // Accepted and kept; it changes nothing in this stand-in.
    public enum StreamMode
    {
        LimitMode
    }

    public class XlsxCreator
    {
        private XLWorkbook book;
        private IXLWorksheet sheet;
        private string fileName;

        public StreamMode StreamMode { get; set; }

        // Makes a new book of sheetCount sheets (at least one), named Sheet1, Sheet2, ...
        public void CreateBook(string file, int sheetCount, xlsxVersion version)
        {
            fileName = file;
            book = new XLWorkbook();
            if (sheetCount < 1)
                sheetCount = 1;
            for (int i = 0; i < sheetCount; i++)
                book.Worksheets.Add("Sheet" + (i + 1));
            sheet = book.Worksheet(1);
        }

        // Saves to the file given to CreateBook when save is true, then drops the book.
        public void CloseBook(bool save)
        {
            if (book == null)
                return;
            if (save)
                book.SaveAs(fileName);
            book.Dispose();
            book = null;
            sheet = null;
        }

        // 0-based sheet number. A number past the last sheet adds sheets up to it.
        public int SheetNo
        {
            get { return sheet.Position - 1; }
            set
            {
                while (book.Worksheets.Count <= value)
                    book.Worksheets.Add("Sheet" + (book.Worksheets.Count + 1));
                sheet = book.Worksheet(value + 1);
            }
        }

        public string SheetName
        {
            get { return sheet.Name; }
            set
            {
                if (sheet.Name != value)
                    sheet.Name = value;
            }
        }

        // Print titles of the current sheet: rows 1..row repeat at the top of each page and
        // columns 1..col at the left. 0 or less leaves that axis without titles; col2 and row2
        // are not used (the caller passes -1).
        public void PrintTitle(int col, int row, int col2, int row2)
        {
            if (row > 0)
                sheet.PageSetup.SetRowsToRepeatAtTop(1, row);
            if (col > 0)
                sheet.PageSetup.SetColumnsToRepeatAtLeft(1, col);
        }

        public Cell Pos(int col, int row)
        {
            return new Cell(sheet, sheet.Range(row + 1, col + 1, row + 1, col + 1));
        }

        public Cell Pos(int col1, int row1, int col2, int row2)
        {
            return new Cell(sheet, sheet.Range(row1 + 1, col1 + 1, row2 + 1, col2 + 1));
        }
    }
}
