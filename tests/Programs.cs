using System;
using System.Diagnostics;
using System.IO;

// Message boxes are found by name on the one display, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs the built programs of bin/ as a user does, under Mono.
static class Programs
{
    public static readonly string Root = FindRoot();
    public static readonly string Bin = Path.Combine(Root, "bin");

    static string FindRoot()
    {
        string d = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "VOL3DPnt.slnx"))) d = Path.GetDirectoryName(d);
        return d;
    }

    public static Process Start(string exe, string args, string dir = null)
    {
        var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\" " + args)
        {
            UseShellExecute = false,
            WorkingDirectory = dir ?? Bin,
        };
        return Process.Start(psi);
    }

    // Exit code as the program gave it (Linux hands -n on as 256 - n).
    public static int Run(string exe, string args, string dir = null)
    {
        using (var p = Start(exe, args, dir))
        {
            if (!p.WaitForExit(60000)) { p.Kill(); throw new TimeoutException(exe + " " + args); }
            return (sbyte)(byte)p.ExitCode;
        }
    }

    // Clicks the first shown window (a message box's button) whose name matches, once it shows.
    // A window that is not shown, such as a closed box's that is not yet destroyed, takes no click.
    public static Process PressLater(string name)
    {
        return Process.Start(new ProcessStartInfo("bash", "-c \"w=$(timeout 60 xdotool search --sync --onlyvisible --name '" + name + "' | head -1) && sleep 1 && xdotool mousemove --window $w 5 5 click 1\"") { UseShellExecute = false });
    }

    // Runs a program that shows a message box, presses its OK button and gives the exit code.
    public static int RunClosingBox(string exe, string args, string dir = null)
    {
        using (var p = Start(exe, args, dir))
        {
            PressLater("^OK$").WaitForExit(40000);
            if (!p.WaitForExit(60000)) { p.Kill(); throw new TimeoutException(exe + " " + args); }
            return (sbyte)(byte)p.ExitCode;
        }
    }

    public static int Code(int code)
    {
        return (code / 3 + code / 7 + 128) % 127 + 1;
    }
}
