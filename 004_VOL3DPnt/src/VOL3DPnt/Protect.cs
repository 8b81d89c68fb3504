using System;
using System.Diagnostics;
using System.IO;

namespace VOL3DPnt {
    //--- ライセンス確認：005 の WebLicense.exe（exe と同じフォルダ）に問い合わせる ---
    public static class Protect {
        public struct VersionInfo {
            public string AppVersion;
            public string SerialNum;
        }

        public static VersionInfo dalveren = new VersionInfo { AppVersion = "6.0.0", SerialNum = "VP4Z-000001" };

        public const int ProgramCode = 604;
        public const int ProgramNum = 4;
        public const string PassName = "VOL4Z";
        const string RegKey = "Software\\GARDENIA Applications\\GARDENIALicense";

        //WebLicense の成功コード
        public static int SuccessCode() {
            // With ProgramCode 604 this gives 201 + 86 + 128 = 415, and 415 % 127 = 34, so the
            // success code is 35.
            return (ProgramCode / 3 + ProgramCode / 7 + 128) % 127 + 1;
        }

        //msgFlag 1 で WebLicense が失敗を表示する
        public static bool check_key(int msgFlag) {
            return Ask("/CHK", msgFlag) == SuccessCode();
        }

        public static bool check_end() {
            return Ask("/OUT", 0) == SuccessCode();
        }

        static int Ask(string command, int msgFlag) {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebLicense.exe");
            string[] args = {
                command, ProgramCode.ToString(), dalveren.SerialNum, ProgramNum.ToString(), PassName,
                OpeReg.GetRegValue(RegKey, "NAME"), OpeReg.GetRegValue(RegKey, "UID"), OpeReg.GetRegValue(RegKey, "PKEY"),
                OpeReg.GetRegWORD(RegKey, "PDC").ToString(), msgFlag.ToString()
            };
            // Each argument is quoted so that empty or spaced values keep their place, and a null
            // registry value goes as "".
            for (int i = 0; i < args.Length; i++) {
                args[i] = "\"" + (args[i] ?? "") + "\"";
            }
            try {
                using (Process p = Process.Start(new ProcessStartInfo(exe, string.Join(" ", args)) { UseShellExecute = false })) {
                    p.WaitForExit();
                    //Linux では負の終了コードが 256 - n で返る
                    return (sbyte)(byte)p.ExitCode;
                }
            } catch (Exception) {
                // A missing or failing WebLicense.exe gives 0, which never equals the success code
                // of 35, so it counts as not licensed.
                return 0;
            }
        }
    }
}
