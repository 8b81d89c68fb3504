/*
 * Acts as a command-line license helper whose exit code reports the result. It reads exactly ten
 * arguments into static fields and then acts on the first one. /SET stores the user name, ID,
 * password length and password hash under a current-user registry key. /IN, /CHK and /OUT pass the
 * fields to g_WebLicense, and /YMD fetches a mode flag and two dates into exdmsg.txt. Success
 * exits with a positive code derived from ProgramCode and failure with its negation, while bad
 * arguments or an unknown command exit 0; messages appear only when g_MsgFlag is 1.
 */
using GARDENIALicense;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

internal class MainApplication
{
    /// <summary>
    /// Default pass name, replaced by the fifth argument, so a run that reaches a command has
    /// always overwritten it.
    /// </summary>
    public static string g_PassName = "VOL4Z";

    public static string g_Command;

    public static int ProgramNum;

    public static int ProgramCode;

    public static string g_SerialNo;

    public static string g_UserID;

    public static string g_UserPass;

    public static string g_UserName;

    /// <summary>
    /// Length of the plain password, stored as the PDC DWORD; /SET also uses it to recognise a
    /// masked password of that many asterisks.
    /// </summary>
    public static int g_PDC;

    public static int g_MsgFlag;

    public static Class1 g_WebLicense = new Class1();

    public static string LMDate;

    public static string TDDate;

    public static int g_ModeFlag;

    public static void Main()
    {
        // Index 0 of GetCommandLineArgs is the executable path, so arguments start at index 1 and
        // a full call has eleven entries.
        int num = Environment.GetCommandLineArgs().Length;
        for (int j = 1; j < num; j++)
        {
            string text3 = Environment.GetCommandLineArgs()[j];
            // A failed number conversion for ProgramCode, ProgramNum, g_PDC or g_MsgFlag exits 0
            // at once, the same code as a wrong argument count.
            try
            {
                if (j == 1)
                {
                    g_Command = text3;
                }
                if (j == 2)
                {
                    ProgramCode = Convert.ToInt32(text3);
                }
                if (j == 3)
                {
                    g_SerialNo = text3;
                }
                if (j == 4)
                {
                    ProgramNum = Convert.ToInt32(text3);
                }
                if (j == 5)
                {
                    g_PassName = text3;
                }
                if (j == 6)
                {
                    g_UserName = text3;
                }
                if (j == 7)
                {
                    g_UserID = text3;
                }
                if (j == 8)
                {
                    g_UserPass = text3;
                }
                if (j == 9)
                {
                    g_PDC = Convert.ToInt32(text3);
                }
                if (j == 10)
                {
                    g_MsgFlag = Convert.ToInt32(text3);
                }
            }
            catch
            {
                Environment.Exit(0);
            }
        }
        // The count is checked after parsing, so too few or too many arguments exit 0 even if
        // every value parsed.
        if (num != 11)
        {
            Environment.Exit(0);
        }
        if (g_Command == "/SET")
        {
            // A password of exactly g_PDC asterisks, e.g. "*****" with g_PDC 5, is treated as
            // masked and keeps the stored PKEY hash; g_PDC must be nonnegative or the string
            // constructor throws.
            string a = new string('*', g_PDC);
            if (g_UserPass != a)
            {
                string userPass = g_UserPass;
                // A new password resets g_PDC to its own length, so a later masked call of that
                // length is recognised.
                g_PDC = userPass.Length;
                g_UserPass = g_WebLicense.getMd5Hash(userPass);
            }
            else
            {
                g_UserPass = OpeReg.GetRegValue("Software\\GARDENIA Applications\\GARDENIALicense", "PKEY");
            }
            // Values are written in the order NAME, UID, PDC, PKEY; the first failure exits, and
            // values written before it stay stored.
            if (!(bool)OpeReg.SetRegValue("Software\\GARDENIA Applications\\GARDENIALicense", "NAME", g_UserName))
            {
                if (g_MsgFlag == 1)
                {
                    MessageBox.Show("* レジストリに登録できませんでした");
                }
                // The failure code is the negative of the success code. With ProgramCode 21, 21/3
                // + 21/7 + 128 = 138, 138 % 127 = 11, and 11 + 1 = 12, so this exits -12. For
                // nonnegative ProgramCode the success code is 1 to 127, never 0.
                Environment.Exit(-((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1));
            }
            if (!(bool)OpeReg.SetRegValue("Software\\GARDENIA Applications\\GARDENIALicense", "UID", g_UserID))
            {
                if (g_MsgFlag == 1)
                {
                    MessageBox.Show("* レジストリに登録できませんでした");
                }
                Environment.Exit(-((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1));
            }
            if (!(bool)OpeReg.SetRegWORD("Software\\GARDENIA Applications\\GARDENIALicense", "PDC", g_PDC))
            {
                if (g_MsgFlag == 1)
                {
                    MessageBox.Show("* レジストリに登録できませんでした");
                }
                Environment.Exit(-((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1));
            }
            if (!(bool)OpeReg.SetRegValue("Software\\GARDENIA Applications\\GARDENIALicense", "PKEY", g_UserPass))
            {
                if (g_MsgFlag == 1)
                {
                    MessageBox.Show("* レジストリに登録できませんでした");
                }
                Environment.Exit(-((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1));
            }
            if (g_MsgFlag == 1)
            {
                MessageBox.Show("* レジストリに登録しました");
            }
            Environment.Exit((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1);
        }
        else if (g_Command == "/IN")
        {
            int num2 = g_WebLicense.login(ProgramNum, g_PassName, g_SerialNo, g_UserID, g_UserPass, g_UserName, g_MsgFlag);
            if (num2 > 0)
            {
                Environment.Exit((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1);
            }
            if (g_MsgFlag == 1)
            {
                MessageBox.Show("* ログインに失敗しました");
            }
            Environment.Exit(-((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1));
        }
        else if (g_Command == "/CHK")
        {
            int num3 = g_WebLicense.LCheck(ProgramNum, g_PassName, g_SerialNo, g_UserID, g_UserPass, g_UserName);
            if (num3 > 0)
            {
                Environment.Exit((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1);
            }
            if (g_MsgFlag == 1)
            {
                MessageBox.Show("* 認証に失敗しました");
            }
            Environment.Exit(-((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1));
        }
        else if (g_Command == "/OUT")
        {
            int num4 = g_WebLicense.logout(ProgramNum, g_PassName, g_SerialNo, g_UserID, g_UserPass, g_UserName);
            if (num4 > 0)
            {
                Environment.Exit((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1);
            }
            if (g_MsgFlag == 1)
            {
                MessageBox.Show("* ログアウトに失敗しました");
            }
            Environment.Exit(-((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1));
        }
        else if (g_Command == "/YMD")
        {
            if (g_WebLicense.ymd(ProgramNum, g_PassName, g_SerialNo, g_UserID, g_UserPass, g_UserName, ref LMDate, ref TDDate, ref g_ModeFlag))
            {
                // The path is relative, so the file lands in the current working directory. It is
                // overwritten in Shift_JIS with the mode flag, LMDate and TDDate on separate
                // lines.
                StreamWriter streamWriter = new StreamWriter("exdmsg.txt", append: false, Encoding.GetEncoding("Shift_JIS"));
                streamWriter.WriteLine(g_ModeFlag);
                streamWriter.WriteLine(LMDate);
                streamWriter.WriteLine(TDDate);
                streamWriter.Close();
                Environment.Exit((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1);
            }
            if (g_MsgFlag == 1)
            {
                MessageBox.Show("* 使用期限を取得できませんでした");
            }
            Environment.Exit(-((ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1));
        }
        else
        {
            Environment.Exit(0);
        }
    }
}
