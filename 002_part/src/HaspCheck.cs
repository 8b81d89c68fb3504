/*
 * Runs as a command-line helper that logs in to or out of the AECHSP32.DLL routines and reports
 * the result through its process exit code. Main parses four arguments into static fields, and
 * HaspCheck passes them on to the native calls together with fixed constants. The sign of the
 * native result picks a positive or a negative exit code, derived from the second argument.
 * Malformed or missing input exits with 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public static class HaspCheck
{
    [DllImport("AECHSP32.DLL")]
    public static extern int HaspLogIn(int SeedCode,int ProgramNum,int pass1,int pass2,int RetValue1,int RetValue2,int RetValue3,int RetValue4);

    [DllImport("AECHSP32.DLL")]
    public static extern int HaspLogOut(int SeedCode,int ProgramNum,int pass1,int pass2,int RetValue1,int RetValue2,int RetValue3,int RetValue4,int LoginMode);

    /// <summary>
    /// The native value is returned unchanged, and Main treats any positive value as success.
    /// </summary>
    public static int Login(int SeedCode,int ProgramNum,int pass1,int pass2,int RetValue1,int RetValue2,int RetValue3,int RetValue4)
    {
        return HaspLogIn(SeedCode, ProgramNum, pass1, pass2, RetValue1, RetValue2, RetValue3, RetValue4);
    }

    /// <summary>
    /// HaspLogIn is called first and its result is discarded, so only HaspLogOut's value, called
    /// with LoginMode 1, decides success.
    /// </summary>
    public static int Logout(int SeedCode,int ProgramNum,int pass1,int pass2,int RetValue1,int RetValue2,int RetValue3,int RetValue4)
    {
        HaspLogIn(SeedCode, ProgramNum, pass1, pass2, RetValue1, RetValue2, RetValue3, RetValue4);
        return HaspLogOut(SeedCode, ProgramNum, pass1, pass2, RetValue1, RetValue2, RetValue3, RetValue4, 1);
    }
}

internal class MainApplication
{
    public const int SeedCode = 16220;
    public const int pass1 = 4497;
    public const int pass2 = 2795;
    public const int RetValue1 = 33517;
    public const int RetValue2 = 47607;
    public const int RetValue3 = 51736;
    public const int RetValue4 = 4100;

    public static string g_Command;
    public static int ProgramNum;
    public static int ProgramCode;
    public static int g_MsgFlag;

    public static void Main()
    {
        int argNum = Environment.GetCommandLineArgs().Length;

        // Starts at 1 because index 0 is the executable path; the next four arguments are the
        // command, program code, program number and message flag, in that order.
        for (int i = 1; i < argNum; i++)
        {
            string tmp = Environment.GetCommandLineArgs()[i];
            try
            {
                if (i == 1)
                {
                    g_Command = tmp;
                }

                if (i == 2)
                {
                    ProgramCode = Convert.ToInt32(tmp);
                }

                if (i == 3)
                {
                    ProgramNum = Convert.ToInt32(tmp);
                }

                if (i == 4)
                {
                    g_MsgFlag = Convert.ToInt32(tmp);
                }
            }
            catch
            {
                // A non-numeric argument exits with 0, the same code used for every usage error
                // below.
                Environment.Exit(0);
            }
        }

        // This is checked after parsing, so extra arguments are not parsed but still cause exit 0.
        if (argNum != 5)
        {
            Environment.Exit(0);
        }

        // For example, ProgramCode 21 gives 7 + 3 + 128 = 138, so success exits with 138 % 127 + 1
        // = 12 and failure with -12; for non-negative codes the magnitude stays between 1 and 127.
        int tmpProgCod = ProgramCode / 3 + ProgramCode / 7 + 128;
        if (g_Command == "/IN")
        {
            int logIn = HaspCheck.Login(SeedCode, ProgramNum, pass1, pass2, RetValue1, RetValue2, RetValue3, RetValue4);
            if (logIn > 0)
            {
                Environment.Exit((tmpProgCod % 127) + 1);
                return;
            }
            else
            {
                // A failure message is shown only when the fourth argument is exactly 1.
                if (g_MsgFlag == 1)
                {
                    MessageBox.Show("* ログインに失敗しました");
                }
                Environment.Exit(-((tmpProgCod % 127) + 1));
                return;
            }
        }
        else if (g_Command == "/OUT")
        {
            int logOut = HaspCheck.Logout(SeedCode, ProgramNum, pass1, pass2, RetValue1, RetValue2, RetValue3, RetValue4);
            if (logOut > 0)
            {
                Environment.Exit((tmpProgCod % 127) + 1);
                return;
            }
            else
            {
                if (g_MsgFlag == 1)
                {
                    MessageBox.Show("* ログアウトに失敗しました");
                }
                Environment.Exit(-((tmpProgCod % 127) + 1));
                return;
            }
        }
        else
        {
            // Any other command, compared case-sensitively, exits with 0.
            Environment.Exit(0);
        }
    }
}
