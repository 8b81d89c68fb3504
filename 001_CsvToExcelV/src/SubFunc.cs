/*
 * Converts a data CSV into an .xlsx workbook under the control of a second, format CSV.
 * GetParameter fills the argument struct from the command line. HForm_Read then opens both CSV
 * readers into FilePointer, reads the two header lines of the format file and creates the book.
 * LForm_Read reads one four-line row format, Cell_Form applies widths, styles and merges at
 * HForm.NRowCount, and Cell_Read writes one data record at that same row. Neither Cell_Form nor
 * Cell_Read advances NRowCount; only a sheet break in Cell_Form resets it to 0.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using AdvanceSoftware.ExcelCreator;
using AdvanceSoftware.ExcelCreator.Xlsx;
using Microsoft.VisualBasic.FileIO;

namespace CsvToExcelV
{
	public class SubFunc
	{
		/// <summary>
		/// Both the data file and the format file are decoded as Shift_JIS.
		/// </summary>
		protected static Encoding hEncoding = Encoding.GetEncoding("Shift_JIS");

		//---コマンド引数解析処理---
		public static int GetParameter(ref MainApplication.ParameterArg PArg)
		{
			String[] A_arg;
			// F_para is the parser state: 0 expects a switch, while 1, 2 and 3 mean the next
			// argument is the CSV, Excel or format file name.
			int ix, F_para;
			String S_arg;

			PArg.CsvFile = "";
			PArg.XlsFile = "";
			PArg.FmtFile = "";
			PArg.DebugMode = 0;
			PArg.SilentMode = 0;
			A_arg = Environment.GetCommandLineArgs();
			int iEntry = A_arg.Length;

			F_para = 0;

			//最初の引数は自分の実行ファイル名なので無視して２番目の要素から処理する
			for( ix = 1; ix < iEntry; ix++ ) {
				S_arg = A_arg[ix];
				try {
					if(F_para == 0 && ( S_arg == "/C" || S_arg == "/c" )) {
						F_para = 1;
						continue;
					}
					// While a name is expected, the next argument is taken as that name even if it
					// looks like a switch, so "/c /x" sets CsvFile to "/x.csv".
					if(F_para == 1) {
						// The argument is kept as given when RightB returns .csv or .CSV;
						// otherwise .csv is appended.
						if( VBStrings.RightB(S_arg, 4) == ".csv" )
							PArg.CsvFile = S_arg;
						else if( VBStrings.RightB(S_arg, 4) == ".CSV" )
							PArg.CsvFile = S_arg;
						else
							PArg.CsvFile = S_arg + ".csv";
						F_para = 0;
						continue;
					}
					if(F_para == 0 && ( S_arg == "/X" || S_arg == "/x" )) {
						F_para = 2;
						continue;
					}
					if(F_para == 2) {
						if( VBStrings.RightB(S_arg, 5) == ".xlsx" )
							PArg.XlsFile = S_arg;
						else if( VBStrings.RightB(S_arg, 5) == ".XLSX" )
							PArg.XlsFile = S_arg;
						else
							PArg.XlsFile = S_arg + ".xlsx";
						F_para = 0;
						continue;
					}
					if(F_para == 0 && ( S_arg == "/F" || S_arg == "/f" )) {
						F_para = 3;
						continue;
					}
					if(F_para == 3) {
						if( VBStrings.RightB(S_arg, 4) == ".csv" )
							PArg.FmtFile = S_arg;
						else if( VBStrings.RightB(S_arg, 4) == ".CSV" )
							PArg.FmtFile = S_arg;
						else
							PArg.FmtFile = S_arg + ".csv";
						F_para = 0;
						continue;
					}
					// /D and /S take no value; debug mode adds a confirmation box for the CSV and
					// format file names below.
					if( S_arg == "/D"  || S_arg == "/d" ) {
						PArg.DebugMode = 1;
						continue;
					}
					if( S_arg == "/S"  || S_arg == "/s" ) {
						PArg.SilentMode = 1;
						continue;
					}
					// Any other argument stops parsing at once with -1 and no message, unlike the
					// missing-name checks below.
					return -1;
				}
				catch {continue; }
			}
			// Names are checked in the order CSV, format, Excel, and the first missing one is
			// reported; a switch given last with no value leaves its name empty and ends up here.
			if( PArg.CsvFile == "" ) {
				MessageBox.Show("入力CSVファイル名が指定されていません");
				return -1;
			}
			if(PArg.DebugMode == 1)
				MessageBox.Show("入力CSVファイル( " + Path.GetFileName(PArg.CsvFile) + " )を読み込みます");
			if( PArg.FmtFile == "" ) {
				MessageBox.Show("書式指定CSVファイル名が指定されていません");
				return -1;
			}
			if(PArg.DebugMode == 1)
				MessageBox.Show("書式指定CSVファイル( " + Path.GetFileName(PArg.FmtFile) + " )を使用します");
			if( PArg.XlsFile == "" ) {
				MessageBox.Show("出力Excelファイル名が指定されていません");
				return -1;
			}

			// Success returns the argument count including the executable, which is at least 7,
			// since three switch and name pairs are required.
			return iEntry;
		}

		//---書式定義CSVファイル（ヘッダー）---
		public static int HForm_Read(MainApplication.ParameterArg PArg, ref MainApplication.FilePointer FP, ref MainApplication.HeadFormat HForm, ref XlsxCreator xlsxCreator1)
		{
			String[] ALine;
			int icF, icC;

			//　入力ＣＳＶファイルオープン
			if(!File.Exists(PArg.CsvFile))
				return -1;
			// Returns -1 when the data CSV is missing and -2 when the format CSV is; this reader
			// is opened first, so it stays in FP after a -2 return.
			FP.Csvfp = new TextFieldParser(PArg.CsvFile, hEncoding);
			FP.Csvfp.TextFieldType = FieldType.Delimited;
			FP.Csvfp.Delimiters = new string[] {","};
			FP.Csvfp.HasFieldsEnclosedInQuotes = true;
			// Data fields keep their surrounding spaces, while the format reader trims them so
			// codes such as " 12" still convert.
			FP.Csvfp.TrimWhiteSpace = false;
			//　書式定義ＣＳＶファイルオープン
			if(!File.Exists(PArg.FmtFile))
				return -2;
			FP.Fmtfp = new TextFieldParser(PArg.FmtFile, hEncoding);
			FP.Fmtfp.TextFieldType = FieldType.Delimited;
			FP.Fmtfp.Delimiters = new string[] {","};
			FP.Fmtfp.HasFieldsEnclosedInQuotes = true;
			FP.Fmtfp.TrimWhiteSpace = true;

			//１行目・・・列数、シート数、フォント名
			ALine = FP.Fmtfp.ReadFields();
			// SheetCount is assigned only when the first line has a second field; otherwise it
			// keeps whatever HForm already held.
			HForm.ColCount = 0;
			HForm.FontName = "";
			if(ALine.Length > 0) HForm.ColCount = System.Convert.ToInt32(ALine[0]);
			if(ALine.Length > 1) HForm.SheetCount = System.Convert.ToInt32(ALine[1]);
			if(ALine.Length > 2) HForm.FontName = ALine[2];

			//２行目・・・列の幅
			ALine = FP.Fmtfp.ReadFields();
			// A width line longer than the declared column count raises ColCount; a shorter one
			// leaves the missing columns at width 0, hidden. Every width field must be an integer.
			if(ALine.Length > HForm.ColCount)
				HForm.ColCount = ALine.Length;
			HForm.ColNo = new int[HForm.ColCount];
			HForm.ColWidth = new int[HForm.ColCount];
			// icF counts visible columns, and ColNo maps each format column to its compacted
			// output column; widths 10,0,8 give ColNo 0,-1,1 and a return of 2.
			icF = 0;
			for( icC = 0; icC < HForm.ColCount; icC++ ) {
				HForm.ColWidth[icC] = (icC < ALine.Length) ? System.Convert.ToInt32(ALine[icC]) : 0;
				if(HForm.ColWidth[icC] > 0) {
					HForm.ColNo[icC] = icF;
					icF++;
				} else {
					HForm.ColNo[icC] = -1;
				}
			}
			xlsxCreator1.StreamMode = StreamMode.LimitMode;
			//  Excel新規ファイル作成
			FileStream fileStream = null;
			// Opening an existing output with FileMode.Create truncates it and closes it again; if
			// that fails, for example because the file is in use, -3 is returned before
			// CreateBook.
			if (File.Exists(PArg.XlsFile)){
				try {
					fileStream = new FileStream(PArg.XlsFile, FileMode.Create, FileAccess.Write);
					fileStream.Close();
				} catch (Exception) {
					return -3;
				}
			}
			// The book gets SheetCount sheets, and Cell_Form moves through them by SheetNo.
			xlsxCreator1.CreateBook(PArg.XlsFile, HForm.SheetCount, 
				xlsxVersion.Version2007);
			return icF;
		}

		//---書式定義CSVファイル（行読み込み）---
		public static int LForm_Read(MainApplication.ParameterArg PArg, ref MainApplication.FilePointer FP, ref MainApplication.LineFormat LForm, int ColSize)
		{
			String[] ALine;
			int iC, iL, iArray;
			int iFlg, iDf;
			int iValue;
			string sValue;

			//ＣＳＶファイルのＥＯＦチェック
			if(FP.Fmtfp.EndOfData)
				return -1;

			//１行目
			ALine = FP.Fmtfp.ReadFields();
			iL = 0; iC = 0; iFlg = 0; iValue = 0; iDf = 0; sValue="";

			if(ALine.Length > 0) iL = System.Convert.ToInt32(ALine[0]);
			// A negative row code is made positive and sets CellBreak, so -5 returns 5 and makes
			// Cell_Form move to the next sheet.
			if(iL < 0) {
				iL = -iL;
				iC = 1;
			}
			if(ALine.Length > 1) iFlg = System.Convert.ToInt32(ALine[1]);
			if(ALine.Length > 2) iValue = System.Convert.ToInt32(ALine[2]);
			if(ALine.Length > 3) iDf = System.Convert.ToInt32(ALine[3]);
			if(ALine.Length > 4) sValue = ALine[4];
			// The font code packs color from the ten-thousands up, style in the thousands,
			// underline in the hundreds and size in the last two digits: 31211 gives red, bold,
			// double underline, 11 points.
			LForm.FontColor = iValue / 10000;
			iValue -= LForm.FontColor * 10000;
			LForm.FontStyle = iValue / 1000;
			iValue -= LForm.FontStyle * 1000;
			LForm.FontULine = iValue / 100;
			iValue -= LForm.FontULine * 100;
			LForm.FontSize = iValue;
			LForm.PrintSwitch = iDf;
			LForm.SheetName = sValue;
			// This method only lowers ColCount, so across calls it keeps the smallest column count
			// seen.
			if(LForm.ColCount > iFlg)
				LForm.ColCount = iFlg;
			LForm.CellBreak = iC;
			// The reset covers ColSize entries, so each array needs at least that many; CellColor
			// and CellMerge are not reset here.
			for( iArray = 0; iArray < ColSize; iArray++ ) {
				LForm.CellPtn[iArray] = 0;
				LForm.CellVPos[iArray] = 0;
				LForm.CellHPos[iArray] = 0;
				LForm.CellFmt[iArray] = "";
				LForm.LineU[iArray] = 0;
				LForm.LineD[iArray] = 0;
				LForm.LineL[iArray] = 0;
				LForm.LineR[iArray] = 0;
				LForm.LineLS[iArray] = 0;
				LForm.LineRS[iArray] = 0;
			}
			//２行目
			ALine = FP.Fmtfp.ReadFields();
			// Only the first iFlg fields of each of the next three lines are used.
			for( iArray = 0; iArray < ALine.Length; iArray++ ) {
				if(iArray >= iFlg)
					break;
				iValue = System.Convert.ToInt32(ALine[iArray]);
				// A negative cell code marks the cell as merged with the nearest cell on its left
				// whose code is not negative.
				if(iValue < 0) {
					LForm.CellPtn[iArray] = 0;
					LForm.CellColor[iArray] = 0;
					LForm.CellVPos[iArray] = 0;
					LForm.CellHPos[iArray] = 0;
					LForm.CellMerge[iArray] = -1;
				} else {
					// Pattern sits from the ten-thousands up, color in the hundreds, vertical
					// alignment in the tens and horizontal alignment in the units: 10523 gives
					// gray 75 percent, blue, vertically centered and right aligned.
					LForm.CellPtn[iArray] = iValue / 10000;
					iValue -= LForm.CellPtn[iArray] * 10000;
					LForm.CellColor[iArray] = iValue / 100;
					iValue -= LForm.CellColor[iArray] * 100;
					LForm.CellVPos[iArray] = iValue / 10;
					iValue -= LForm.CellVPos[iArray] * 10;
					LForm.CellHPos[iArray] = iValue;
					LForm.CellMerge[iArray] = 1;
				}
			}
			//３行目
			ALine = FP.Fmtfp.ReadFields();
			for( iArray = 0; iArray < ALine.Length; iArray++ ) {
				if(iArray >= iFlg)
					break;
				// These are Excel number format strings; an empty one makes Cell_Read store the
				// field as text.
				LForm.CellFmt[iArray] = ALine[iArray];
			}
			//４行目
			ALine = FP.Fmtfp.ReadFields();
			for( iArray = 0; iArray < ALine.Length; iArray++ ) {
				if(iArray >= iFlg)
					break;
				iValue = System.Convert.ToInt32(ALine[iArray]);
				// From the left, the border digits are the two diagonals, then top, bottom, left
				// and right; 1111 draws continuous lines on all four sides and no diagonals.
				LForm.LineLS[iArray] = iValue / 100000;
				iValue -= LForm.LineLS[iArray] * 100000;
				LForm.LineRS[iArray] = iValue / 10000;
				iValue -= LForm.LineRS[iArray] * 10000;
				LForm.LineU[iArray] = iValue / 1000;
				iValue -= LForm.LineU[iArray] * 1000;
				LForm.LineD[iArray] = iValue / 100;
				iValue -= LForm.LineD[iArray] * 100;
				LForm.LineL[iArray] = iValue / 10;
				iValue -= LForm.LineL[iArray] * 10;
				LForm.LineR[iArray] = iValue;
			}

			return iL;
		}

		//---Excel設定作業---
		public static int Cell_Form(MainApplication.HeadFormat HForm, MainApplication.LineFormat LForm, ref XlsxCreator xlsxCreator1)
		{
			int iC, iL;
			int iSv, iEv;

			iC = 0;
			// Widths go to compacted output columns and skip hidden ones, so widths 10,0,8 set
			// columns 0 and 1 to 10 and 8.
			for(iL = 0; iL < HForm.ColCount; iL++) {
				if(HForm.ColWidth[iL] > 0) {
					xlsxCreator1.Pos(iC, HForm.NRowCount).ColWidth = HForm.ColWidth[iL];
					iC++;
				}
			}
			//属性のクリア
			iC = 0;
			for( iL = 0; iL < LForm.ColCount; iL++ ) {
				xlsxCreator1.Pos(iC, HForm.NRowCount).Clear(SS.ConCM[0]);
				// CellBreak is cleared on first use, so one row format causes at most one move to
				// sheet NSheetNo+1 at row 0, and the later cells of the row go there.
				if(LForm.CellBreak == 1) {
					xlsxCreator1.SheetNo = HForm.NSheetNo + 1;
					HForm.NRowCount = 0;
					LForm.CellBreak = 0;
					HForm.NSheetNo += 1;
				}

				if(HForm.FontName != "")
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.FontName = HForm.FontName;
				// Each code is checked only against the length of its table; a code past the end
				// leaves that attribute as it was.
				if(LForm.FontColor < SS.ConXC.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.FontColor2 = SS.ConXC[LForm.FontColor];
				if(LForm.FontStyle < SS.ConFS.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.FontStyle = SS.ConFS[LForm.FontStyle];
				if(LForm.FontULine < SS.ConFUL.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.FontULine = SS.ConFUL[LForm.FontULine];
				if(LForm.FontSize > 0)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.FontPoint = LForm.FontSize;
				// A non-empty sheet name renames the current sheet and is set again for each cell
				// of the row.
				if(LForm.SheetName != "")
					xlsxCreator1.SheetName = LForm.SheetName;
				if(LForm.CellPtn[iL] < SS.ConPT.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.Pattern = SS.ConPT[LForm.CellPtn[iL]];
				if(LForm.CellColor[iL] < SS.ConXC.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.BackColor2 = SS.ConXC[LForm.CellColor[iL]];
				if(LForm.CellVPos[iL] < SS.ConVA.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.VerticalAlignment = SS.ConVA[LForm.CellVPos[iL]];
				if(LForm.CellHPos[iL] < SS.ConHA.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.HorizontalAlignment = SS.ConHA[LForm.CellHPos[iL]];
				xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.Format = LForm.CellFmt[iL];
				// All six border lines use ConXC[0], the automatic color, and code 0 still calls
				// the setter with Line_None.
				if(LForm.LineLS[iL] < SS.ConBR.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.LineLeftUp(SS.ConBR[LForm.LineLS[iL]], SS.ConXC[0]);
				if(LForm.LineRS[iL] < SS.ConBR.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.LineRightUp(SS.ConBR[LForm.LineRS[iL]], SS.ConXC[0]);
				if(LForm.LineU[iL] < SS.ConBR.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.LineTop(SS.ConBR[LForm.LineU[iL]], SS.ConXC[0]);
				if(LForm.LineD[iL] < SS.ConBR.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.LineBottom(SS.ConBR[LForm.LineD[iL]], SS.ConXC[0]);
				if(LForm.LineL[iL] < SS.ConBR.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.LineLeft(SS.ConBR[LForm.LineL[iL]], SS.ConXC[0]);
				if(LForm.LineR[iL] < SS.ConBR.Length)
					xlsxCreator1.Pos(iC, HForm.NRowCount).Attr.LineRight(SS.ConBR[LForm.LineR[iL]], SS.ConXC[0]);
				iC++;
			}
			//セル結合作業
			iC = 0;
			// iSv is the start of the current span and iEv is its last merged cell, or -1; codes
			// 10523,-1,-1,0 merge columns 0 to 2 when column 3 starts a new span.
			iSv = 0;
			iEv = -1;
			for( iL = 0; iL < LForm.ColCount; iL++ ) {
				if(LForm.CellMerge[iL] < 0)
					iEv = iC;
				else {
						if(iEv > iSv)
							xlsxCreator1.Pos(iSv, HForm.NRowCount, iEv, HForm.NRowCount).Attr.MergeCells = true;
						iSv = iC;
						iEv = -1;
				}
				iC++;
			}
			// A span still open at the end of the row is merged here, so codes 0,-1 merge columns
			// 0 and 1.
			if(iEv > iSv)
				xlsxCreator1.Pos(iSv, HForm.NRowCount, iEv, HForm.NRowCount).Attr.MergeCells = true;
			return 0;
		}

		//---Excel編集---
		public static int Cell_Read(MainApplication.HeadFormat HForm, MainApplication.LineFormat LForm, MainApplication.FilePointer FP, ref XlsxCreator xlsxCreator1)
		{
			String[] ALine;
			int iC, iL;
			DateTime dDate;

			//ＣＳＶファイルのＥＯＦチェック
			if(FP.Csvfp.EndOfData)
				return -1;

			// Each call consumes one data record, and a quoted field may contain commas.
			ALine = FP.Csvfp.ReadFields();
			iC = 0;
			for( iL = 0; iL < ALine.Length; iL++ ) {
				// This stops once iC reaches ColCount, before writing, so extra data fields beyond
				// the row's format are ignored.
				if(iC >= LForm.ColCount) 
					break;
				// Fields of hidden columns are skipped without advancing iC, so the field index iL
				// and the output column iC drift apart after each zero-width column.
				if(HForm.ColNo[iL] < 0) {
					continue;
				}
				// An empty field writes an empty string over any value at that position.
				if(ALine[iL].Length == 0) {		
					xlsxCreator1.Pos(iC, HForm.NRowCount).Str = "";
				}else{
					// With no format, the field is stored as text even when it is numeric.
					if(LForm.CellFmt[iC].Length == 0) {
						xlsxCreator1.Pos(iC, HForm.NRowCount).Str = ALine[iL];
					} else {
						// For example, "1,234" under "#,##0" stores the number 1234, while the
						// same field under "@" stays text.
						if( SS.IsNumeric(ALine[iL]) ) {
							// The first character of the cell format decides the type. Formats
							// starting with # or 0 store a number. Formats starting with y, M, d,
							// h, m or s store the number as a date serial. Any other format stores
							// text. Numbers are read as IsNumeric reads them.
							if(VBStrings.LeftB(LForm.CellFmt[iC], 1) == "#")
								xlsxCreator1.Pos(iC, HForm.NRowCount).Double = Double.Parse(ALine[iL], System.Globalization.NumberStyles.Any);
							else if(VBStrings.LeftB(LForm.CellFmt[iC], 1) == "0")
								xlsxCreator1.Pos(iC, HForm.NRowCount).Double = Double.Parse(ALine[iL], System.Globalization.NumberStyles.Any);
							else if(VBStrings.LeftB(LForm.CellFmt[iC], 1) == "y")
								xlsxCreator1.Pos(iC, HForm.NRowCount).Double = Double.Parse(ALine[iL], System.Globalization.NumberStyles.Any);
							else if(VBStrings.LeftB(LForm.CellFmt[iC], 1) == "M")
								xlsxCreator1.Pos(iC, HForm.NRowCount).Double = Double.Parse(ALine[iL], System.Globalization.NumberStyles.Any);
							else if(VBStrings.LeftB(LForm.CellFmt[iC], 1) == "d")
								xlsxCreator1.Pos(iC, HForm.NRowCount).Double = Double.Parse(ALine[iL], System.Globalization.NumberStyles.Any);
							else if(VBStrings.LeftB(LForm.CellFmt[iC], 1) == "h")
								xlsxCreator1.Pos(iC, HForm.NRowCount).Double = Double.Parse(ALine[iL], System.Globalization.NumberStyles.Any);
							else if(VBStrings.LeftB(LForm.CellFmt[iC], 1) == "m")
								xlsxCreator1.Pos(iC, HForm.NRowCount).Double = Double.Parse(ALine[iL], System.Globalization.NumberStyles.Any);
							else if(VBStrings.LeftB(LForm.CellFmt[iC], 1) == "s")
								xlsxCreator1.Pos(iC, HForm.NRowCount).Double = Double.Parse(ALine[iL], System.Globalization.NumberStyles.Any);
							else
								xlsxCreator1.Pos(iC, HForm.NRowCount).Str = ALine[iL];
						} else if("yMdhms".IndexOf(VBStrings.LeftB(LForm.CellFmt[iC], 1)) >= 0 && DateTime.TryParse(ALine[iL], out dDate)) {
							// A date string under a date format is stored as its date serial.
							xlsxCreator1.Pos(iC, HForm.NRowCount).Double = dDate.ToOADate();
						} else {
							// Text that is neither numeric nor a parseable date under a date
							// format is kept as it is; DateTime.TryParse reads dates in the
							// current culture.
							xlsxCreator1.Pos(iC, HForm.NRowCount).Str = ALine[iL];
						}
					}
				}
				iC++;
			}
			// Returns 0 after one record, or -1 above when the data CSV has no records left.
			return 0;
		}
	}
}
