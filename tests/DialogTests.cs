/*
 * Drives three VOL3DPnt jobs, each inside Viewer.Run on a form from Viewer.Form. The settings
 * dialog JokenForm is given the main form's env and jkn, and OK or Cancel decides what its jknSub
 * holds. PointCreate fills oPn with points inside the extents set in jkn. CalVolume sums cut and
 * fill volumes of a surface made from sPn and sTr, measured against the height KZh on a copy of
 * vol.
 */
using System.Linq;
using System.Windows.Forms;
using VOL3DPnt;
using Xunit;

// 004: settings, test points, volume.
public class DialogTests
{
    [Fact]
    public void SettingsOkReturnsTheEditsAndCancelNone() { Viewer.Run(SettingsOkReturnsTheEditsAndCancelNoneBody); }

    static void SettingsOkReturnsTheEditsAndCancelNoneBody()
    {
        using (MainForm f = Viewer.Form())
        {
            // The same main form serves both rounds, first OK and then Cancel, each on a newly
            // made dialog.
            foreach (bool ok in new[] { true, false })
            {
                var k = new JokenForm { envSub = f.env, jknSub = f.jkn };
                k.Show();
                ((TextBox)k.Controls.Find("Knx", true)[0]).Text = "7";
                ((CheckBox)k.Controls.Find("KDispSW", true)[0]).Checked = true;
                (ok ? k.AcceptButton : k.CancelButton).PerformClick();
                Assert.Equal(ok ? DialogResult.OK : DialogResult.Cancel, k.DialogResult);
                // After OK the dialog's jknSub holds the edits, 7 and 1. After Cancel it is back
                // to 10 and 0, the values the form started with.
                Assert.Equal(ok ? 7 : 10, k.jknSub.Knx);
                Assert.Equal(ok ? 1 : 0, k.jknSub.KDispSW);
                // The form's own jkn.Knx stays 10 in both rounds, so the dialog does not write
                // into the form's settings by itself.
                Assert.Equal(10, f.jkn.Knx);
                k.Dispose();
            }
        }
    }

    [Fact]
    public void TestPointsLieInsideTheExtents() { Viewer.Run(TestPointsLieInsideTheExtentsBody); }

    static void TestPointsLieInsideTheExtentsBody()
    {
        using (MainForm f = Viewer.Form())
        {
            f.jkn.Px1 = 10; f.jkn.Px2 = 20; f.jkn.Py1 = -5; f.jkn.Py2 = 5; f.jkn.Pz1 = 100; f.jkn.Pz2 = 110;
            f.PointCreate(50);
            Assert.Equal(50, f.oPn.Count);
            // Each of the 50 points must lie inside the given x, y and z ranges, with both ends
            // counted as inside.
            Assert.All(f.oPn, p => Assert.True(p.x >= 10 && p.x <= 20 && p.y >= -5 && p.y <= 5 && p.z >= 100 && p.z <= 110));
            // PointCreate also sets Uz1 and Uz2, a non-empty z range that starts at or above Pz1.
            Assert.True(f.jkn.Uz1 >= 100 && f.jkn.Uz2 > f.jkn.Uz1);
        }
    }

    [Fact]
    public void VolumeOfAPlaneAgainstTheFormationHeight() { Viewer.Run(VolumeOfAPlaneAgainstTheFormationHeightBody); }

    static void VolumeOfAPlaneAgainstTheFormationHeightBody()
    {
        using (MainForm f = Viewer.Form())
        {
            // z = x / 10 over 0..100 x 0..50: from 0 to 10
            f.sPn.AddRange(new[] { new Point(0, 0, 0, 0), new Point(1, 100, 0, 10), new Point(2, 100, 50, 10), new Point(3, 0, 50, 0) });
            // The two triangles share the diagonal from point 0 to point 2 and together cover the
            // whole 100 by 50 rectangle.
            f.sTr.Add(new STri(0, 1, 2));
            f.sTr.Add(new STri(0, 2, 3));
            var c = new CalVolume(f) { envSub = f.env, volSub = f.vol };
            var v = f.vol.Clone();
            v.Ksx = 0; v.Ksy = 0; v.Kd_I = 1; v.Kd_J = 1; v.B_i = 110; v.B_j = 50; v.KZh = 4;
            Assert.Equal(500, c.Calc(v));
            // cut: x from 40 to 100, (x/10 - 4) * 50; fill: x from 0 to 40, (4 - x/10) * 50
            Assert.Equal(9000, v.Cv, 6);
            // Worked through, the cut is 50 × 180 = 9000 and the fill is 50 × 80 = 4000, both
            // checked to six decimal places.
            Assert.Equal(4000, v.Bv, 6);
            c.Dispose();
        }
    }
}
