/*
 * Holds the lookup tables that turn small integer codes from a format file into ExcelCreator style
 * values, plus helpers that open the finished workbook and test whether text parses as a number.
 * SubFunc indexes these arrays with the digits it decodes from the format file, so the position of
 * each entry defines what its code means. Reordering an array changes the meaning of existing
 * format files, while appending keeps them valid. ExcelCheck runs once a book is written: it hands
 * the file to the shell when the registry shows an .xlsx association, and otherwise only reports
 * by message box.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Diagnostics;
using AdvanceSoftware.ExcelCreator;
using BorderStyle = AdvanceSoftware.ExcelCreator.BorderStyle;
using HorizontalAlignment = AdvanceSoftware.ExcelCreator.HorizontalAlignment;
using Orientation = AdvanceSoftware.ExcelCreator.Orientation;

namespace CsvToExcelV
{
	/// <summary>
	/// Every member is static, and the arrays are public, writable fields that Cell_Form reads by
	/// index.
	/// </summary>
	public class SS
	{
		//Excel表示形式
		public static FontStyle[] ConFS = new FontStyle[] {			
			FontStyle.FontStyle_None,
			FontStyle.FontStyle_Bold, 
			FontStyle.FontStyle_Italic, 
			FontStyle.FontStyle_StrikeThrough, 
			FontStyle.FontStyle_Superscript, 
			FontStyle.FontStyle_Subscript, 
			FontStyle.FontStyle_BoldItalic
			};
		/// <summary>
		/// Underline codes run from 0 to 2, and code 2 selects a double underline, as in font code
		/// 31211 decoded by LForm_Read.
		/// </summary>
		public static FontULine[] ConFUL = new FontULine[] {			
			FontULine.FontULine_None,
			FontULine.FontULine_Single,
			FontULine.FontULine_Double };
		/// <summary>
		/// Pattern code 0 is a solid fill, so a cell code with no pattern digits gets a solid
		/// pattern rather than none.
		/// </summary>
		public static Pattern[] ConPT = new Pattern[] {			
			Pattern.Pattern_Solid, 
			Pattern.Pattern_Gray75, 
			Pattern.Pattern_Gray50, 
			Pattern.Pattern_Gray25, 
			Pattern.Pattern_Horizontal, 
			Pattern.Pattern_Vertical, 
			Pattern.Pattern_Down, 
			Pattern.Pattern_Up, 
			Pattern.Pattern_Checker, 
			Pattern.Pattern_SemiGray75, 
			Pattern.Pattern_LightHorizontal, 
			Pattern.Pattern_LightVertical, 
			Pattern.Pattern_LightDown, 
			Pattern.Pattern_LightUp, 
			Pattern.Pattern_Grid, 
			Pattern.Pattern_CrissCross, 
			Pattern.Pattern_Gray16, 
			Pattern.Pattern_Gray8, 
			Pattern.Pattern_Gray };
		/// <summary>
		/// The units digit of a cell code picks the horizontal alignment: 3 aligns right and 0
		/// keeps general alignment.
		/// </summary>
		public static HorizontalAlignment[] ConHA = new HorizontalAlignment[] {			
			HorizontalAlignment.HorizontalAlignment_General,
			HorizontalAlignment.HorizontalAlignment_Left,
			HorizontalAlignment.HorizontalAlignment_Center,
			HorizontalAlignment.HorizontalAlignment_Right,
			HorizontalAlignment.HorizontalAlignment_Fill,
			HorizontalAlignment.HorizontalAlignment_Justify,
			HorizontalAlignment.HorizontalAlignment_CenterAcrossSelection,
			HorizontalAlignment.HorizontalAlignment_Distibuted };
		/// <summary>
		/// The tens digit of a cell code picks the vertical alignment, and only 0 to 4 are in
		/// range; Cell_Form skips 5 to 9.
		/// </summary>
		public static VerticalAlignment[] ConVA = new VerticalAlignment[] {			
			VerticalAlignment.VerticalAlignment_Bottom,
			VerticalAlignment.VerticalAlignment_Top,
			VerticalAlignment.VerticalAlignment_Center,
			VerticalAlignment.VerticalAlignment_Justify,
			VerticalAlignment.VerticalAlignment_Distibuted };
		public static Orientation[] ConOR = new Orientation[] {			
			Orientation.Orientation_Horiz,
			Orientation.Orientation_Vert,
			Orientation.Orientation_Up,
			Orientation.Orientation_Down };
		/// <summary>
		/// Border codes run from 0 to 13: 0 draws no line and 1 draws a continuous one.
		/// </summary>
		public static BorderStyle[] ConBR = new BorderStyle[] {			
			BorderStyle.Line_None,
			BorderStyle.Line_Continuous,
			BorderStyle.Line_Dash,
			BorderStyle.Line_Dot,
			BorderStyle.Line_DashDot,
			BorderStyle.Line_DashDotDot,
			BorderStyle.Line_Slant,
			BorderStyle.Line_Double,
			BorderStyle.Line_Medium,
			BorderStyle.Line_MediumDash,
			BorderStyle.Line_MediumDashDot,
			BorderStyle.Line_MediumDashDotDot,
			BorderStyle.Line_MediumSlant,
			BorderStyle.Line_Thick };
		/// <summary>
		/// Color codes run from 0 to 62; index 0, automatic, is also the fixed color that Cell_Form
		/// gives every border line.
		/// </summary>
		public static xlColor[] ConXC = new xlColor[] {			
			xlColor.xlAutomatic,			
			xlColor.xlBlack,
			xlColor.xlWhite,
			xlColor.xlRed,
			xlColor.xlGreen,
			xlColor.xlBlue,
			xlColor.xlYellow,
			xlColor.xlMagenta,
			xlColor.xlCyan,
			xlColor.xlColor16,
			xlColor.xlColor17,
			xlColor.xlColor18,
			xlColor.xlColor19,
			xlColor.xlColor20,
			xlColor.xlColor21,
			xlColor.xlColor22,
			xlColor.xlColor23,
			xlColor.xlColor24,
			xlColor.xlColor25,
			xlColor.xlColor26,
			xlColor.xlColor27,
			xlColor.xlColor28,
			xlColor.xlColor29,
			xlColor.xlColor30,
			xlColor.xlColor31,
			xlColor.xlColor32,
			xlColor.xlColor33,
			xlColor.xlColor34,
			xlColor.xlColor35,
			xlColor.xlColor36,
			xlColor.xlColor37,
			xlColor.xlColor38,
			xlColor.xlColor39,
			xlColor.xlColor40,
			xlColor.xlColor41,
			xlColor.xlColor42,
			xlColor.xlColor43,
			xlColor.xlColor44,
			xlColor.xlColor45,
			xlColor.xlColor46,
			xlColor.xlColor47,
			xlColor.xlColor48,
			xlColor.xlColor49,
			xlColor.xlColor50,
			xlColor.xlColor51,
			xlColor.xlColor52,
			xlColor.xlColor53,
			xlColor.xlColor54,
			xlColor.xlColor55,
			xlColor.xlColor56,
			xlColor.xlColor57,
			xlColor.xlColor58,
			xlColor.xlColor59,
			xlColor.xlColor60,
			xlColor.xlColor61,
			xlColor.xlColor62,
			xlColor.xlColor63 };
			
		/// <summary>
		/// Cell_Form uses only entry 0, which clears values and leaves formatting in place.
		/// </summary>
		public static AdvanceSoftware.ExcelCreator.CellClearMode[] ConCM =  new AdvanceSoftware.ExcelCreator.CellClearMode[] {
			AdvanceSoftware.ExcelCreator.CellClearMode.CellClearMode_ValueOnly,
			AdvanceSoftware.ExcelCreator.CellClearMode.CellClearMode_FormatOnly,
			AdvanceSoftware.ExcelCreator.CellClearMode.CellClearMode_All
			};
		
		/// <summary>
		/// The message box appears only when ExcelFileOpen finds no .xlsx association; with
		/// template set it asks for Excel to be installed, otherwise it reports the full path of
		/// the generated file.
		/// </summary>
		public static void ExcelCheck(string fileName, Boolean template)
		{
			string S0;
			Boolean fExcel;
			fExcel = ExcelFileOpen(fileName);
			if(fExcel==false)
			{
				if(template)
					S0 = "Excel 2007 以上、または、Excel 互換パックをインストールしてください。";
				else
					S0 = "Excel ファイルを生成しました。\r\n"
						+ "ファイル名：["
						+ Path.GetFullPath(fileName) + "]";
				MessageBox.Show(S0, "ExcelCreator 8.0 for .NET サンプル");
			}
		}

		/// <summary>
		/// Returns true whenever HKEY_CLASSES_ROOT has an .xlsx key, even if starting the file
		/// fails, because that failure gets its own error box here.
		/// </summary>
		private static Boolean ExcelFileOpen(string fileName)
		{
			RegistryKey regk = Registry.ClassesRoot;

			if(regk.OpenSubKey(".xlsx")!=null)
			{
				try
				{
					// Passing a document path opens it through its shell file association.
					Process.Start(fileName);
				}
				catch
				{
					MessageBox.Show("Excel ファイルのオープンに失敗しました。\r\n"
						+ "ファイル名：["
						+ fileName + "]",
						"エラー",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
				return true;
			}
			else
				return false;
		}
		
		/// <summary>
		/// Parses with NumberStyles.Any and the current culture, so signs, thousands separators,
		/// currency symbols, parentheses and exponents all pass; for example "1,234" counts as
		/// numeric.
		/// </summary>
		public static bool IsNumeric( String stTarget )
		{
			Double dTemp;
			return Double.TryParse( stTarget, System.Globalization.NumberStyles.Any, null, out dTemp);    
		}

		public static bool IsNumeric( Object oTarget )
		{
			// A null argument throws here, because ToString is called on it.
			return IsNumeric( oTarget.ToString() );
		}
	}
}
