// Stand-in for the licence server's client that WebLicense (005) calls. No licence server can be
// had here, so every request is refused: login, LCheck and logout return 0 and ymd returns false.
// getMd5Hash is plain computation.
using System.Security.Cryptography;
using System.Text;

namespace GARDENIALicense
{
    public class Class1
    {
        public int login(int programNum, string passName, string serialNo, string userId, string userPass, string userName, int msgFlag)
        {
            return 0;
        }

        public int LCheck(int programNum, string passName, string serialNo, string userId, string userPass, string userName)
        {
            return 0;
        }

        public int logout(int programNum, string passName, string serialNo, string userId, string userPass, string userName)
        {
            return 0;
        }

        public bool ymd(int programNum, string passName, string serialNo, string userId, string userPass, string userName, ref string lmDate, ref string tdDate, ref int modeFlag)
        {
            return false;
        }

        // MD5 of the text (UTF-8) as lower-case hex.
        public string getMd5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
