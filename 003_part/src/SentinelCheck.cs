/*
 * Validates an attached SuperPro key against the serial number and stored dates, showing a warning
 * box and returning false at the first failing step. It initializes the driver, finds units for
 * the vendor number, and reads cells 48 to 63 of each unit until one matches the first 12
 * characters of MainApplication.SerialNum; then it reads a registration date from cells 8 to 15.
 * If cell 25 is 1 it checks an expiry date in cells 16 to 23, and if cell 26 is 1 it compares
 * today with a last-use date in cells 32 to 39, decrementing cell 24 when today is later. Finally
 * it writes today's date into cells 32 to 39 and returns true.
 */
using System;

public static class SentinelCheck
{
    public static bool Sp_Pro_Env()
    {
        int Index;
        char[] m_PrgCode = new char[12];
        // A zero status from formatting the packet leads on to driver initialization; a positive
        // status from either call aborts the check.
        int ApiPacketSize = MainApplication.oSuperPro.RNBOsproFormatPacket(Superpro.SPRO_APIPACKET_SIZE);
        if (ApiPacketSize == 0)
            ApiPacketSize = MainApplication.oSuperPro.RNBOsproInitialize();
        if (ApiPacketSize > 0)
        {
            string str_error = "Driver Initialization Error  SP_STATUS=" + ApiPacketSize + System.Environment.NewLine + "Sentinel System Driver が正しくインストールされているか確認して下さい。";
            System.Windows.Forms.MessageBox.Show(str_error, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return false;
        }
        ApiPacketSize = MainApplication.oSuperPro.RNBOsproSetContactServer("no-net");
        if (ApiPacketSize > 0)
        {
            string str_error = "SetContactServer Error  SP_STATUS=" + ApiPacketSize;
            System.Windows.Forms.MessageBox.Show(str_error, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return false;
        }

        // The vendor number is narrowed to ushort for the unit search; m_Address is passed to the
        // decrement and write calls below.
        Int32 m_VendorNo = 28102;
        UInt16 m_Address = 62200;
        m_PrgCode = new char[12];

        char[] List_Info = new char[16];

        // m_PrgCode is replaced by the serial number's characters; the comparison below reads its
        // indexes 0 to 11.
        m_PrgCode = MainApplication.SerialNum.ToCharArray();

        ApiPacketSize = MainApplication.oSuperPro.RNBOsproFindFirstUnit((ushort)m_VendorNo);	// ベンダID検索
        // Statuses 12 and 59 each get their own driver message; any other nonzero status is
        // reported as the key not being connected.
        if (ApiPacketSize == 12)
        {
            string str_error = "Driver Initialization Error  SP_STATUS=" + ApiPacketSize + System.Environment.NewLine + "Sentinel System Driver が正しくインストールされているか確認して下さい。";
            System.Windows.Forms.MessageBox.Show(str_error, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return false;
        }
        if (ApiPacketSize == 59)
        {
            string str_error = "SP_FAIL_ON_DRIVER_COMM SP_STATUS=" + ApiPacketSize + System.Environment.NewLine + System.Environment.NewLine + "Sentinel System Driver が古い可能性があります。" + System.Environment.NewLine + "最新のドライバーをインストールして下さい。";
            System.Windows.Forms.MessageBox.Show(str_error, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return false;
        }
        if (ApiPacketSize != 0)
        {
            string str_error = "SuperProが未接続です。 SP_STATUS=" + ApiPacketSize;
            System.Windows.Forms.MessageBox.Show(str_error, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return false;
        }
        int F = 0;
        // Each outer pass reads 16 words from cells 48 to 63 of the current unit into List_Info as
        // chars and compares the first 12 with the serial number; at most 11 units are tried.
        for (int len2 = 0; len2 < 11; len2++)
        {
            int len1 = 0;
            UInt16 Data = 0;
            for (UInt16 len = 48 + 0; len <= 48 + 15; len++)
            {
                ApiPacketSize = MainApplication.oSuperPro.RNBOsproRead(len, ref Data);	// Read Program info.
                if (ApiPacketSize == 0)
                {
                    List_Info[len1] = (char)Data;
                    len1++;
                }
                else
                {
                    string str_error = "読み込みエラー。 SP_STATUS=" + ApiPacketSize;
                    System.Windows.Forms.MessageBox.Show(str_error, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
            }
            len1 = 0;
            for (Index = 0; Index < 12; Index++)
            {
                if (m_PrgCode[Index] != List_Info[Index])
                {
                    // On the first mismatch the next unit is fetched; a zero status breaks out
                    // with len1 below 12, so the outer loop rereads using the new unit, while a
                    // nonzero status fails at once.
                    ApiPacketSize = MainApplication.oSuperPro.RNBOsproFindNextUnit();	// Find the Hardware Key
                    if (ApiPacketSize == 0)
                        break;
                    string Message = "シリアルナンバーが一致しません。" + System.Environment.NewLine + "ハードウェアキーのタグを確認して下さい。";
                    System.Windows.Forms.MessageBox.Show(Message, "シリアルナンバーエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                else
                {
                    len1++;
                }
            }
            // len1 reaches 12 only when every compared character matched.
            if (len1 == 12)
            {
                F = 1;
                break;
            }
        }
        if (F != 1)
        {
            string Message = "シリアルナンバーが一致しません。" + System.Environment.NewLine + "ハードウェアキーのタグを確認して下さい。";
            System.Windows.Forms.MessageBox.Show(Message, "シリアルナンバーエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return false;
        }

        string strRegDate;
        String str_error0;
        UInt16 DataRegDate = 0;

        strRegDate = "";

        // Eight words from cells 8 to 15 form an 8-character date string; any read failure is
        // reported as an unset registration date.
        for (UInt16 addressRegDate = 8; addressRegDate <= 15; addressRegDate++)
        {
            ApiPacketSize = MainApplication.oSuperPro.RNBOsproRead(addressRegDate, ref DataRegDate);   // Read RegDate.
            if (ApiPacketSize == 0)
            {
                strRegDate += (char)DataRegDate;
            }
            else
            {
                str_error0 = "登録日付が未設定です。";
                System.Windows.Forms.MessageBox.Show(str_error0, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
        }

        int Year, Month, Day;
        // Characters 0-1, 3-4 and 6-7 are taken as year, month and day, so a YY?MM?DD layout is
        // expected; a part that fails to parse becomes 0 through conv_stod and then fails the
        // month or day range. Two-digit years 38 to 69 are rejected.
        Year = (int)conv_stod(strRegDate.Substring(0, 2));
        Month = (int)conv_stod(strRegDate.Substring(3, 2));
        Day = (int)conv_stod(strRegDate.Substring(6, 2));
        if (((Year > 37) && (Year < 70)) || ((Month < 1) || (Month > 12)) || ((Day < 1) || (Day > 31)))
        {
            System.Windows.Forms.MessageBox.Show("登録日付が正しくありません。", "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return false;
        }

        String strLMDate;
        UInt16 slm = 0;
        strLMDate = "";

        ApiPacketSize = MainApplication.oSuperPro.RNBOsproRead(25, ref slm);
        if (ApiPacketSize != 0)
        {
            str_error0 = "読み込みエラー。 SP_STATUS=" + ApiPacketSize;
            System.Windows.Forms.MessageBox.Show(str_error0, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return false;
        }

        // Cell 25 equal to 1 enables the expiry check; any other value skips it and leaves LMDate
        // unset.
        if (slm == 1)
        {
            for (UInt16 addressLMDate = 16; addressLMDate <= 23; addressLMDate++)
            {
                ApiPacketSize = MainApplication.oSuperPro.RNBOsproRead(addressLMDate, ref slm);
                if (ApiPacketSize == 0)
                {
                    strLMDate += (char)slm;
                }
                else
                {
                    str_error0 = "読み込みエラー。 SP_STATUS=" + ApiPacketSize;
                    System.Windows.Forms.MessageBox.Show(str_error0, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
            }
            Year = (int)conv_stod(strLMDate.Substring(0, 2));
            Month = (int)conv_stod(strLMDate.Substring(3, 2));
            Day = (int)conv_stod(strLMDate.Substring(6, 2));
            if (((Year > 37) && (Year < 70)) || ((Month < 1) || (Month > 12)) || ((Day < 1) || (Day > 31)))
            {
                System.Windows.Forms.MessageBox.Show("使用期限が正しくありません。", "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }

            int year;
            // Two-digit years 90 to 99 get 1900 added and all others 2000, so 95 gives 1995 and 5
            // gives 2005.
            if (Year >= 90)
                year = 1900 + Year;
            else
                year = 2000 + Year;
            MainApplication.LMDate = string.Format("{0:D4}/{1:D2}/{2:D2}", year, Month, Day);

            // Dates are packed as yyyy*10000 + MM*100 + dd so integer comparison orders them; the
            // check fails only when today is strictly later, so the expiry day itself still
            // passes.
            year = year * 10000 + Month * 100 + Day;
            DateTime tm = System.DateTime.Now;
            int today = tm.Year * 10000 + tm.Month * 100 + tm.Day;
            if (year < today)
            {
                string str_error = "使用期限が過ぎています。";
                System.Windows.Forms.MessageBox.Show(str_error, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
        }

        String strTDDate;
        UInt16 slm3 = 0;
        strTDDate = "";

        ApiPacketSize = MainApplication.oSuperPro.RNBOsproRead(26, ref slm3);
        if (ApiPacketSize != 0)
        {
            str_error0 = "読み込みエラー。 SP_STATUS=" + ApiPacketSize;
            System.Windows.Forms.MessageBox.Show(str_error0, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return false;
        }

        // Cell 26 equal to 1 enables the last-use check on cells 32 to 39, the same cells
        // rewritten at the end of this method.
        if (slm3 == 1)
        {
            for (ushort add = 32; add <= 39; add++)
            {
                ApiPacketSize = MainApplication.oSuperPro.RNBOsproRead(add, ref slm3);
                if (ApiPacketSize != 0)
                {
                    str_error0 = "読み込みエラー。 SP_STATUS=" + ApiPacketSize;
                    System.Windows.Forms.MessageBox.Show(str_error0, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                strTDDate += (char)slm3;
            }

            Year = (int)conv_stod(strTDDate.Substring(0, 2));
            Month = (int)conv_stod(strTDDate.Substring(3, 2));
            Day = (int)conv_stod(strTDDate.Substring(6, 2));
            if (((Year > 37) && (Year < 70)) || ((Month < 1) || (Month > 12)) || ((Day < 1) || (Day > 31)))
            {
                System.Windows.Forms.MessageBox.Show("最終使用日が正しくありません。", "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }

            int year;
            if (Year >= 90)
                year = 1900 + Year;
            else
                year = 2000 + Year;
            year = year * 10000 + Month * 100 + Day;

            DateTime last = System.DateTime.Now;
            int lastday = last.Year * 10000 + last.Month * 100 + last.Day;
            // When today is later than the stored last-use day, cell 24 is decremented once; a
            // nonzero status is reported as the use count being exhausted, so uses are counted per
            // new day rather than per run.
            if (lastday > year)
            {
                int day = 0;

                day = MainApplication.oSuperPro.RNBOsproDecrement(m_Address, (ushort)24);

                if (day != 0)
                {
                    string str_error = "使用回数が過ぎています。";
                    System.Windows.Forms.MessageBox.Show(str_error, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
            }

            // A today earlier than the stored day means the system clock is behind the last
            // recorded use, and the check fails.
            if (lastday < year)
            {
                string str_error = "システム日付が正しくありません。";
                System.Windows.Forms.MessageBox.Show(str_error, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
        }
        DateTime dt = System.DateTime.Now;
        // TDDate holds today as yyyy/MM/dd whether or not the last-use check ran.
        MainApplication.TDDate = string.Format("{0:D4}/{1:D2}/{2:D2}", dt.Year, dt.Month, dt.Day);
        // The write takes characters 2 to 9 of the date's ToString output, whose layout follows
        // the current culture; with a yyyy/MM/dd short date this gives yy/MM/dd, matching the
        // layout parsed above.
        char[] sys = dt.Date.ToString().ToCharArray();

        byte index = 0;
        int n = 2;
        for (UInt16 addressTMDate2 = 32; addressTMDate2 <= 39; addressTMDate2++)
        {
            UInt16 dataTMDate2;
            dataTMDate2 = (ushort)sys[n];
            // Each character is written as one word to cells 32 to 39; a nonzero status fails the
            // check even if earlier cells were already written.
            ApiPacketSize = MainApplication.oSuperPro.RNBOsproWrite(m_Address, addressTMDate2, ref dataTMDate2, ref index);                    // Write data
            if (ApiPacketSize != 0)
            {
                str_error0 = "書き込みエラー。 SP_STATUS=" + ApiPacketSize;
                System.Windows.Forms.MessageBox.Show(str_error0, "プロテクトエラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            n++;
        }
        return true;
    }

    public static double conv_stod(object value)
    {
        try
        {
            return Convert.ToDouble(value);
        }
        catch
        {
            return 0;
        }
    }

}
