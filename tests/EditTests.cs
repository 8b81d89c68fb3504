/*
 * Builds a form holding eleven points in a row with a breakline between each pair of neighbours,
 * then deletes by dragging a rectangle over the left half of the view. The confirmation box is
 * answered by Programs.PressLater. Points are checked through the values left in their n member
 * and the count in ElementCount[1]. Breaklines are checked through what stays in sLn.
 */
using System.Linq;
using VOL3DPnt;
using Xunit;

// 004: deleting points and breaklines with a dragged rectangle.
public class EditTests
{
    // A row of points along x = 0..100 with breaklines between neighbours.
    static MainForm Row()
    {
        MainForm f = Viewer.Form();
        for (int i = 0; i <= 10; i++)
        {
            // Points sit at x = 0, 10, …, 100, all with y 50 and z 5, and point i is joined to
            // point i − 1.
            f.sPn.Add(new Point(i, i * 10, 50, 5));
            if (i > 0) f.sLn.Add(new SLine(i - 1, i));
        }
        f.jkn.Px1 = 0; f.jkn.Px2 = 100; f.jkn.Py1 = 0; f.jkn.Py2 = 100; f.jkn.Pz1 = 0; f.jkn.Pz2 = 10;
        // DjknInit and ScreenDisp run before any mouse event, so the view is laid out when the
        // drag's pixel positions are turned into places on the plan.
        f.DjknInit();
        f.ScreenDisp();
        return f;
    }

    // Drags over the left half of the view and answers the box.
    static void DragLeftHalf(MainForm f, string answer)
    {
        var gl = (System.Windows.Forms.Control)Viewer.Get(f, "glControl1");
        // The answering process starts before the drag, so it is already waiting when the
        // confirmation box appears at the end of the drag.
        var box = Programs.PressLater(answer);
        Viewer.Mouse(f, "MouseDown", 1, 1);
        Viewer.Mouse(f, "MouseMove", gl.ClientSize.Width / 2, gl.ClientSize.Height - 1);
        Viewer.Mouse(f, "MouseUp", gl.ClientSize.Width / 2, gl.ClientSize.Height - 1);
        box.WaitForExit();
        // Once the drag is over the form is back in mouse_mode 0.
        Assert.Equal(0, f.env.mouse_mode);
    }

    [Fact]
    public void RectangleMarksJustItsPointsDeleted() { Viewer.Run(RectangleMarksJustItsPointsDeletedBody); }

    static void RectangleMarksJustItsPointsDeletedBody()
    {
        using (MainForm f = Row())
        {
            Viewer.Click(f, "DelPointToolStripMenuItem_Click");
            // Answering No leaves every point with a non-negative n.
            DragLeftHalf(f, "^No$");
            Assert.All(f.sPn, p => Assert.True(p.n >= 0));

            Viewer.Click(f, "DelPointToolStripMenuItem_Click");
            DragLeftHalf(f, "^Yes$");
            // Answering Yes leaves n non-negative only for points 6 to 10, so points 0 to 5, up to
            // x = 50 on the half-way edge, fell inside. vdtch then reads 1 and ElementCount[1]
            // reads 5.
            Assert.Equal(new[] { 6, 7, 8, 9, 10 }, f.sPn.Where(p => p.n >= 0).Select(p => p.n));
            Assert.Equal(1, f.env.vdtch);
            Assert.Equal(5, f.ElementCount[1]);
        }
    }

    [Fact]
    public void RectangleDropsJustItsBreaklines() { Viewer.Run(RectangleDropsJustItsBreaklinesBody); }

    static void RectangleDropsJustItsBreaklinesBody()
    {
        using (MainForm f = Row())
        {
            Viewer.Click(f, "DelLineToolStripMenuItem_Click");
            DragLeftHalf(f, "^Yes$");
            Assert.Equal(new[] { "5-6", "6-7", "7-8", "8-9", "9-10" }, f.sLn.Select(l => l.p1 + "-" + l.p2));
            Assert.False(f.find_Sln(0, 1));
            Assert.Equal(10, f.ElementCount[3]);
        }
    }
}
