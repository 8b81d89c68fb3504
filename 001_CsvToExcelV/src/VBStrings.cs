/*
 * Provides VB-style LeftB and RightB, which cut a string by a Shift_JIS byte count. Each encodes
 * the string, clamps the count to its byte length, then decodes just that slice. A null string or
 * a count of zero or less gives "".
 */
using System;
using System.Text;

namespace CsvToExcelV
{
	public static class VBStrings
	{
		/// <summary>
		/// バイト数はShift_JISで数える（全角は２バイト）。
		/// </summary>
		private static Encoding sjisEncoding = Encoding.GetEncoding("Shift_JIS");

		//---左からnバイト---
		public static string LeftB(string stTarget, int iByte)
		{
			byte[] bData;

			if(stTarget == null || iByte <= 0)
				return "";
			bData = sjisEncoding.GetBytes(stTarget);
			// 文字列より長い指定は文字列全体
			if(iByte > bData.Length)
				iByte = bData.Length;
			return sjisEncoding.GetString(bData, 0, iByte);
		}

		//---右からnバイト---
		public static string RightB(string stTarget, int iByte)
		{
			byte[] bData;

			if(stTarget == null || iByte <= 0)
				return "";
			bData = sjisEncoding.GetBytes(stTarget);
			if(iByte > bData.Length)
				iByte = bData.Length;
			// The slice starts iByte bytes before the end. For "abcd" with iByte 2, the start is 4
			// − 2 = 2, which gives "cd".
			return sjisEncoding.GetString(bData, bData.Length - iByte, iByte);
		}
	}
}
