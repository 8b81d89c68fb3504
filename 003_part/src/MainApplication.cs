/*
 * Reads four command-line values into static fields, runs the hardware-key check for the /CHK
 * command, and reports the result through the process exit code. The shared Superpro instance and
 * SerialNum must be set before SentinelCheck.Sp_Pro_Env runs, because that method reads them and
 * fills LMDate and TDDate.
 */
using System;

class MainApplication
{
    static public Superpro oSuperPro = new Superpro();
    public static string g_Command;
    public static Int32 ProgramCode;
    public static string SerialNum;
    public static Int32 g_MsgFlag;

    public static string LMDate;
    public static string TDDate;

    public static void Main()
    {
        Int32 ARGS = System.Environment.GetCommandLineArgs().Length;
        string Line = System.Environment.GetCommandLineArgs()[0];

        for (int Index = 1; Index < ARGS; Index++)
        {
            String Arg = System.Environment.GetCommandLineArgs()[Index];
            Line = Line + " " + Arg;
        }

        // GetCommandLineArgs puts the program path at index 0, so positions 1 to 4 hold the
        // command, program code, serial number and message flag; a non-numeric code or flag exits
        // with 0.
        for (int Index = 1; Index < ARGS; Index++)
        {
            String Arg = System.Environment.GetCommandLineArgs()[Index];
            try
            {
                if (Index == 1)
                    g_Command = Arg;
                if (Index == 2)
                    ProgramCode = Convert.ToInt32(Arg);
                if (Index == 3)
                    SerialNum = Arg;
                if (Index == 4)
                    g_MsgFlag = Convert.ToInt32(Arg);
            }
            catch
            {
                System.Environment.Exit(0);
            }
        }

        // Exactly four user arguments are required; any other count exits 0.
        if (ARGS != 5)
            System.Environment.Exit(0);

        double Sample = ((ProgramCode / 3 + ProgramCode / 7 + 128) % 127);

        if (g_Command == "/CHK")
        {
            bool result = SentinelCheck.Sp_Pro_Env();
            if (result == false)
            {
                // Sp_Pro_Env shows its own warnings whatever g_MsgFlag is; the flag only adds this
                // extra notice.
                if (g_MsgFlag == 1)
                    System.Windows.Forms.MessageBox.Show("* 認証に失敗しました");
                // The exit code is ((code/3 + code/7 + 128) % 127) + 1 with integer division,
                // negated on failure; for code 21: 7 + 3 + 128 = 138, 138 % 127 = 11, so success
                // exits 12 and failure exits -12.
                System.Environment.Exit(-((int)((ProgramCode / 3 + ProgramCode / 7 + 128) % 127) + 1));
            }
            else
            {
                System.Environment.Exit((int)((ProgramCode / 3 + ProgramCode / 7 + 128) % 127) + 1);
            }
        }
        else
        {
            System.Environment.Exit(0);
        }
    }

}
