/*
 * Converts one CSV file into an Excel workbook, styling the cells according to a separate format
 * file. Main first reads the parameters into PArg. SubFunc.HForm_Read then reads the format header
 * into HForm, using the readers in FP and the workbook object. After that, format blocks are read
 * one at a time into LForm, and each block styles and fills CSV rows until the CSV ends. All of
 * this state lives in shared static fields, so the steps must keep their order: parameters,
 * header, array allocation, then the row loop.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using AdvanceSoftware.ExcelCreator.Xlsx;

namespace CsvToExcelV
{
    public class MainApplication
    {
        //------------------- 型変数
        public class ParameterArg
        {
            public string CsvFile; //  入力ファイル（一度に処理するファイル数は１）
            public string XlsFile; //  出力ファイル
            public string FmtFile; //  書式ファイル
            public int DebugMode;  //  デバッグスイッチ・モード
            public int SilentMode; //  無変換モードスイッチ
            public string ProgPath; //　プログラムの存在するディレクトリ
        }
        public class HeadFormat
        {
            public int ColCount;   //  列数
            public int SheetCount; //  シート分割制御
            public string FontName;
            public int[] ColNo;
            public int[] ColWidth;

            public int NSheetNo;
            public int NRowCount;
            public int PRowCount;

        }
        public class LineFormat
        {
            public int RowCount;   //  行数
            public int CellBreak;  //　１行x列あたりの書式ファイルのレコード数
            public int ColCount;   //  列数
            public int FontColor;  //  フォント色
            public int FontStyle;  //  フォントスタイル
            public int FontULine;  //  フォント下線
            public int FontSize;   //  フォント大きさ
            public int PrintSwitch; //  印刷スイッチ
            public string SheetName;  //  書式ファイルの書式コード格納

            public int[]  CellPtn; //  セルパターン
            public int[]  CellColor;
            public int[]  CellVPos;
            public int[]  CellHPos;
            public string[] CellFmt;
            public int[]  CellMerge;
            public int[]  LineU;   
            public int[]  LineD;
            public int[]  LineL;
            public int[]  LineR;
            public int[]  LineLS;   
            public int[]  LineRS;

        }
        public class CsvData
        {
            public string[] CellValue; //セル文字列格納
        }

        public class FilePointer
        {
           public Microsoft.VisualBasic.FileIO.TextFieldParser Csvfp;
           public Microsoft.VisualBasic.FileIO.TextFieldParser Fmtfp;
        }

        /// <summary>
        /// These static instances are shared by every SubFunc call below and are passed by
        /// reference where a call fills them.
        /// </summary>
        public static ParameterArg PArg = new ParameterArg();
        public static HeadFormat HForm = new HeadFormat();
        public static LineFormat LForm = new LineFormat();
        public static CsvData CData = new CsvData();
        public static FilePointer FP = new FilePointer();

        public static XlsxCreator xlsxCreator1 = new XlsxCreator();


        //-------------------　関数定義


        public static void Main()
        {
            int i;
            // ExecutablePath is the full path of the executable, file name included.
            PArg.ProgPath = System.Windows.Forms.Application.ExecutablePath;
            

            // A negative result ends the process with exit code -1 and shows no message.
            if (SubFunc.GetParameter(ref PArg) < 0) System.Environment.Exit(-1);
            if (PArg.DebugMode == 1) MessageBox.Show("EXCELファイル( " + System.IO.Path.GetFileName(PArg.XlsFile) + " )を作成します");


            // The result is either the column count or an error code; -1, -2 and -3 are checked
            // first, and any other value below 1, such as 0, falls through to the generic header
            // message.
            LForm.ColCount = SubFunc.HForm_Read(PArg, ref FP, ref HForm, ref xlsxCreator1);
            if (LForm.ColCount == -1) { MessageBox.Show("入力CSVファイルが正しくありません"); System.Environment.Exit(-1); }
            if (LForm.ColCount == -2) { MessageBox.Show("表書式制御ファイルが正しくありません"); System.Environment.Exit(-1); }
            if (LForm.ColCount == -3) { MessageBox.Show("EXCELファイル( " + System.IO.Path.GetFileName(PArg.XlsFile) + " )が作成できません。\n既にファイルを開していないか確認してください。"); System.Environment.Exit(-1); }
            if (LForm.ColCount  < 1 ) { MessageBox.Show("書式制御ファイルヘッダー部が正しく読み込みません");  System.Environment.Exit(-1); }

            // The sheet, row and print-title counters start at zero before any row is written.
            HForm.NSheetNo = 0;
            HForm.NRowCount = 0;
            HForm.PRowCount = 0;

            // The per-column arrays are sized by HForm.ColCount, not by the value returned above.
            // They are allocated once and reused by every format block.
            LForm.CellPtn = new int[HForm.ColCount];
            LForm.CellColor = new int[HForm.ColCount];
            LForm.CellVPos = new int[HForm.ColCount];
            LForm.CellHPos = new int[HForm.ColCount];
            LForm.CellFmt = new string[HForm.ColCount];
            LForm.CellMerge = new int[HForm.ColCount];
            LForm.LineU = new int[HForm.ColCount];
            LForm.LineD = new int[HForm.ColCount];
            LForm.LineL = new int[HForm.ColCount];
            LForm.LineR = new int[HForm.ColCount];
            LForm.LineLS = new int[HForm.ColCount];
            LForm.LineRS = new int[HForm.ColCount];

            // Each pass reads one format block and applies it to up to RowCount CSV rows.
            while (!FP.Csvfp.EndOfData)
            {

                LForm.RowCount = SubFunc.LForm_Read(PArg, ref FP, ref LForm, HForm.ColCount);
                // A format block whose row count is below 1 repeats its layout until the CSV ends.
                // The loop then exits through the break at the end of the data.
                if (LForm.RowCount < 1) LForm.RowCount = 9999999;

                for (i = 0; i < LForm.RowCount; i++)
                {
                    // The cell format is applied before the row's data is read, so the end of the
                    // data is checked first: no empty row below the data gets the format.
                    if (FP.Csvfp.EndOfData) break;
                    SubFunc.Cell_Form(HForm, LForm,ref xlsxCreator1);

                    // A negative result ends only the current block; the outer loop then reads the
                    // next block if CSV data remains.
                    if (SubFunc.Cell_Read(HForm, LForm, FP, ref xlsxCreator1) < 0) break;

                    // With the print switch on, every row written so far becomes the print title.
                    // For example, when NRowCount is 3 this calls PrintTitle(0, 3, -1, -1); on the
                    // first row NRowCount is 0, so no title is set.
                    if (LForm.PrintSwitch != 0)
                    {
                        HForm.PRowCount = HForm.NRowCount;
                        if (HForm.PRowCount > 0) xlsxCreator1.PrintTitle(0, HForm.PRowCount, -1, -1);
                    }
                    // Counts the rows written across all blocks and is zero-based at the time of
                    // use. It is not reached when Cell_Read fails.
                    HForm.NRowCount++;
            
                }
            }

            FP.Fmtfp.Close();
            FP.Csvfp.Close();

            xlsxCreator1.CloseBook(true);
            // The output path goes to SS.ExcelCheck only when SilentMode is 0.
            if (PArg.SilentMode == 0) SS.ExcelCheck(PArg.XlsFile, false);

            System.Environment.Exit(0);

        }
    }
}
