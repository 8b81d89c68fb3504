/*
 * Opens the main viewer window through Viewer.Form and checks its menus, buttons and the picture
 * of its view. Viewer.View captures the view, and Viewer.Lit counts lit pixels in it. WithPoints
 * adds five points, then calls PointRange, DjknInit and ScreenDisp in that order, so the camera is
 * framed on them before anything is drawn. The view jobs are driven through menu handlers and
 * mouse events or real X input. Settings are written when the form closes and read back by the
 * next form.
 */
using System.IO;
using System.Linq;
using VOL3DPnt;
using Xunit;

// 004: the window, its view and the view jobs.
public class ViewTests
{
    static MainForm WithPoints()
    {
        MainForm f = Viewer.Form();
        for (int i = 0; i < 5; i++)
        {
            // The five points run from x 1000 to 1200, with y switching between 2000 and 2080 and
            // z rising from 10 to 14.
            f.oPn.Add(new Point(i, 1000 + i * 50, 2000 + (i % 2) * 80, 10 + i));
        }
        f.PointRange();
        f.DjknInit();
        f.ScreenDisp();
        return f;
    }

    [Fact]
    public void WindowHasItsMenusAndButtons() { Viewer.Run(WindowHasItsMenusAndButtonsBody); }

    static void WindowHasItsMenusAndButtonsBody()
    {
        using (MainForm f = Viewer.Form())
        {
            Assert.Equal(4, f.MainMenuStrip.Items.Count);
            Assert.False(((System.Windows.Forms.ToolStripButton)Viewer.Get(f, "CancelButton")).Visible);
            // A form with no points draws nothing, so no pixel is lit.
            Assert.Equal(0, Viewer.Lit(Viewer.View(f)));
        }
    }

    [Fact]
    public void PointsGivenToTheFormShowInItsView() { Viewer.Run(PointsGivenToTheFormShowInItsViewBody); }

    static void PointsGivenToTheFormShowInItsViewBody()
    {
        using (MainForm f = WithPoints())
        {
            var b = Viewer.View(f);
            Assert.True(Viewer.Lit(b) > 5);
            // the original points are drawn blue
            Assert.Contains(Enumerable.Range(0, b.Width * b.Height).Select(k => b.GetPixel(k % b.Width, k / b.Width)), c => c.B > 200 && c.R < 50);
        }
    }

    [Fact]
    public void ZoomAndMoveChangeWhatTheCameraShows() { Viewer.Run(ZoomAndMoveChangeWhatTheCameraShowsBody); }

    static void ZoomAndMoveChangeWhatTheCameraShowsBody()
    {
        using (MainForm f = WithPoints())
        {
            int before = Viewer.Lit(Viewer.View(f));
            Viewer.Click(f, "ZinToolStripMenuItem_Click");
            // Zoom in sets mouse_mode to 210, and one click zooms at that place and returns it to
            // 0.
            Assert.Equal(210, f.env.mouse_mode);
            Viewer.Mouse(f, "MouseDown", 10, 10);
            Assert.Equal(0, f.env.mouse_mode);
            int zoomed = Viewer.Lit(Viewer.View(f));
            // After zooming in, fewer pixels are lit, since part of the points moves out of the
            // view.
            Assert.True(zoomed < before, zoomed + " < " + before);

            Viewer.Click(f, "AllToolStripMenuItem_Click");
            // Showing all gives back exactly the pixel count from before the zoom.
            Assert.Equal(before, Viewer.Lit(Viewer.View(f)));
            Viewer.Click(f, "MoveToolStripMenuItem_Click");
            Viewer.Mouse(f, "MouseDown", 100, 100);
            // A drag of 1900 pixels to the right moves every point out of the view, so nothing is
            // lit.
            Viewer.Mouse(f, "MouseMove", 2000, 100);
            Viewer.Mouse(f, "MouseUp", 2000, 100);
            Assert.Equal(0, Viewer.Lit(Viewer.View(f)));
        }
    }

    [Fact]
    public void ZoomOutChecksItsOwnButton() { Viewer.Run(ZoomOutChecksItsOwnButtonBody); }

    static void ZoomOutChecksItsOwnButtonBody()
    {
        using (MainForm f = Viewer.Form())
        {
            Viewer.Click(f, "ZoutOToolStripMenuItem_Click");
            Assert.True(((System.Windows.Forms.ToolStripButton)Viewer.Get(f, "ZoomOutButton")).Checked);
            // Choosing zoom out checks only its own button and leaves the zoom-in button
            // unchecked.
            Assert.False(((System.Windows.Forms.ToolStripButton)Viewer.Get(f, "ZoomInButton")).Checked);
        }
    }

    // The wheel still zooms once a modal dialog (here the version box) has been closed.
    [Fact]
    public void WheelZoomsAfterADialogWasClosed() { Viewer.Run(WheelZoomsAfterADialogWasClosedBody); }

    static void WheelZoomsAfterADialogWasClosedBody()
    {
        using (MainForm f = WithPoints())
        {
            var box = Programs.PressLater("^OK$");
            Viewer.Click(f, "VersionStripMenuItem_Click");
            box.WaitForExit();
            var gl = (System.Windows.Forms.Control)Viewer.Get(f, "glControl1");
            var p = gl.PointToScreen(new System.Drawing.Point(gl.Width / 2, gl.Height / 2));
            float before = f.scale;
            // The pointer goes to the view's centre, button 1 clicks it, then button 4, the X
            // wheel-up button, has to change scale.
            Viewer.XInput("mousemove " + p.X + " " + p.Y + " click 1 click 4");
            Assert.NotEqual(before, f.scale);
        }
    }

    [Fact]
    public void SettingsWrittenOnClosingComeBackAtTheNextStart() { Viewer.Run(SettingsWrittenOnClosingComeBackAtTheNextStartBody); }

    static void SettingsWrittenOnClosingComeBackAtTheNextStartBody()
    {
        MainForm f = Viewer.Form();
        f.UpathAdd("/tmp/a.vp4");
        f.vol.B_i = 77;
        f.Close();
        Assert.True(File.Exists(Path.Combine(f.env.vpath, "VOL3DPnt.env")));
        using (MainForm g = Viewer.Form())
        {
            Assert.Equal("/tmp/a.vp4", g.env.upath[0]);
            Assert.Equal(77, g.vol.B_i);
        }
    }
}
