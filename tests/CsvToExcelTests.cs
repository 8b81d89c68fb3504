/*
 * Writes a format CSV and a data CSV in Shift_JIS into a fresh temporary folder, runs
 * CsvToExcelV.exe on them, and opens the workbook it writes with ClosedXML. The workbook checks
 * cover sheet names, column widths, header font, fill, border and merge, and how values are typed.
 * Each test calls Dir for its own folder, so no run reads another's output. Two more runs check
 * that without /S the program ends with a box that has to be closed, and that an unknown switch
 * exits with -1 before any workbook is written.
 */
using System.IO;
using System.Text;
using ClosedXML.Excel;
using Xunit;

// 001: a Shift_JIS data CSV laid out by a format CSV becomes an .xlsx.
public class CsvToExcelTests
{
    static string Write(string dir, string name, string text)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text, Encoding.GetEncoding("Shift_JIS"));
        return path;
    }

    static string Dir()
    {
        // A random file name is appended, so every call to Dir makes a new empty folder.
        string dir = Path.Combine(Path.GetTempPath(), "csvtoexcel" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        Write(dir, "format.csv",
            // six columns declared, five widths given: the sixth is hidden
            "6,2,ＭＳ ゴシック\n10,20,0,15,12\n" +
            "1,4,31214,0,売上\n00522,-1,3,0\n,,,\n1111,1111,1111,1111\n" +
            "2,4,0,0,\n0,0,0,0\n@,0.00,\"#,##0\",yyyy/mm/dd\n0,0,0,0\n" +
            "-1,4,0,0,明細\n0,0,0,0\n,,,\n0,0,0,0\n");
        // The amount column holds a number and the text abc, the unit price holds 3000 and the
        // bracketed (12), and the date column holds a date, a serial and a blank, so each
        // conversion case has one cell.
        Write(dir, "data.csv", "品名,金額,隠し,単価,日付\nりんご,1234.5,x,3000,2024/01/15\nみかん,abc,y,(12),45000\n合計,99,z,7,\n");
        return dir;
    }

    [Fact]
    public void ConvertsDataLaidOutByFormat()
    {
        string dir = Dir();
        Assert.Equal(0, Programs.Run("CsvToExcelV.exe", "/C data.csv /F format.csv /X out /S", dir));
        using (var book = new XLWorkbook(Path.Combine(dir, "out.xlsx")))
        {
            var s = book.Worksheet(1);
            Assert.Equal("売上", s.Name);
            Assert.Equal(10, s.Column(1).Width, 0);
            Assert.Equal(20, s.Column(2).Width, 0);
            // Column C gets 15, the fourth width, because the data's third column is left out and
            // the columns after it move one place left.
            Assert.Equal(15, s.Column(3).Width, 0);
            var a1 = s.Cell(1, 1);
            Assert.Equal("品名", a1.GetString());
            Assert.True(a1.Style.Font.Bold);
            Assert.Equal(14, a1.Style.Font.FontSize, 0);
            Assert.Equal(XLFontUnderlineValues.Double, a1.Style.Font.Underline);
            Assert.Equal(XLFillPatternValues.Solid, a1.Style.Fill.PatternType);
            Assert.Equal(XLBorderStyleValues.Thin, a1.Style.Border.TopBorder);
            Assert.True(a1.IsMerged());
            // The header cell is merged across the first two columns, so its range reads A1:B1.
            Assert.Equal("A1:B1", a1.MergedRange().RangeAddress.ToString());
            Assert.Equal(XLAlignmentHorizontalValues.Right, s.Cell(1, 3).Style.Alignment.Horizontal);
            // the hidden column is left out: 単価 stands in C
            Assert.Equal("単価", s.Cell(1, 3).GetString());
            Assert.Equal("りんご", s.Cell(2, 1).Value);
            Assert.Equal(1234.5, s.Cell(2, 2).Value);
            Assert.Equal(3000.0, s.Cell(2, 3).Value);
            Assert.Equal("abc", s.Cell(3, 2).Value);
            // The bracketed (12) is read as the negative number -12.
            Assert.Equal(-12.0, s.Cell(3, 3).Value);
            // a date column takes a date or a date serial
            Assert.Equal(new System.DateTime(2024, 1, 15), s.Cell(2, 4).GetDateTime());
            Assert.Equal(System.DateTime.FromOADate(45000), s.Cell(3, 4).GetDateTime());
            var s2 = book.Worksheet(2);
            Assert.Equal("明細", s2.Name);
            // The fourth data line, 合計, lands at A1 of the second sheet, 明細, and not under the
            // rows of the first sheet.
            Assert.Equal("合計", s2.Cell(1, 1).Value);
        }
    }

    [Fact]
    public void WithoutSilentSwitchEndsWithItsBox()
    {
        string dir = Dir();
        // Without /S the run ends with a box, which RunClosingBox closes. The exit code is still
        // 0, and an output name that already ends in .xlsx is kept as given.
        Assert.Equal(0, Programs.RunClosingBox("CsvToExcelV.exe", "/C data.csv /F format.csv /X out.xlsx", dir));
        Assert.True(File.Exists(Path.Combine(dir, "out.xlsx")));
    }

    [Fact]
    public void UnknownArgumentExitsMinus1()
    {
        string dir = Dir();
        // /Q is not a known switch, so the run returns -1 and out.xlsx is never created.
        Assert.Equal(-1, Programs.Run("CsvToExcelV.exe", "/C data.csv /F format.csv /X out.xlsx /S /Q", dir));
        Assert.False(File.Exists(Path.Combine(dir, "out.xlsx")));
    }
}
