using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using VOL3DPnt;

// 004: the started program's form, its handlers and its view.
static class Viewer
{
    static AppDomain domain;

    // OpenTK names its window after the entry assembly, which the test host lacks; it then takes the
    // loaded assembly that the domain is named after. So the form runs in a domain named so.
    public static void Run(CrossAppDomainDelegate test)
    {
        if (domain == null) domain = AppDomain.CreateDomain("Tests.dll", null, AppDomain.CurrentDomain.SetupInformation);
        domain.SetData("test", test);
        domain.DoCallBack(RunHere);
        string error = (string)domain.GetData("error");
        if (error != null) throw new Xunit.Sdk.XunitException(error);
    }

    // Assertion exceptions do not cross domains: their text does.
    static void RunHere()
    {
        AppDomain d = AppDomain.CurrentDomain;
        d.SetData("error", null);
        try
        {
            ((CrossAppDomainDelegate)d.GetData("test"))();
        }
        catch (Exception e)
        {
            d.SetData("error", e.ToString());
        }
    }

    public static MainForm Form()
    {
        var f = new MainForm();
        f.Show();
        Application.DoEvents();
        return f;
    }

    public static object Get(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
    }

    public static object Call(object o, string name, params object[] args)
    {
        return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
    }

    public static void Click(MainForm f, string handler)
    {
        Call(f, handler, f, EventArgs.Empty);
    }

    public static void Mouse(MainForm f, string handler, int x, int y)
    {
        Call(f, "glControl1_" + handler, Get(f, "glControl1"), new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
    }

    // Real pointer input through the X server (xdotool), then the events it brings are handled.
    public static void XInput(string args)
    {
        using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
        {
            p.WaitForExit(10000);
        }
        for (int i = 0; i < 20; i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(25);
        }
    }

    // The view as the control shows it.
    public static Bitmap View(MainForm f)
    {
        var gl = (Control)Get(f, "glControl1");
        var b = new Bitmap(gl.ClientSize.Width, gl.ClientSize.Height);
        gl.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height));
        return b;
    }

    public static int Lit(Bitmap b)
    {
        int n = 0;
        for (int y = 0; y < b.Height; y++)
            for (int x = 0; x < b.Width; x++)
                if (b.GetPixel(x, y).GetBrightness() > 0.1f) n++;
        return n;
    }

    // A background worker as MainForm's workers run the jobs (progress and cancellation on).
    public static BackgroundWorker Worker()
    {
        return new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
    }

    public static DoWorkEventArgs Args()
    {
        return new DoWorkEventArgs(null);
    }
}
