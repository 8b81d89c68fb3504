// placeholder until issue 6
using System.Windows.Forms;
namespace VOL3DPnt {
    public class JokenForm : Form { public Denv envSub; public Cjkn jknSub; }
    public class EnvForm : Form { public Denv envSub; public Cjkn jknSub; public int oPnCount, sPnCount, oLnCount, sLnCount, tLnCount, sTrCount, jTrCount, kPnCount, nPoint; }
    public class CalVolume : Form { public Denv envSub; public Cvol volSub; public CalVolume(MainForm f) { } }
    public class AboutForm : Form { public string AppVersion, SerialNum; }
    public partial class MainForm { public void PointCreate(int n) { } }
}
