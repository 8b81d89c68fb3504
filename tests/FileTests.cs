/*
 * Reads and writes the viewer's files on a form from Viewer.Form and checks what they fill. DXF
 * and CSV input fill oPn, oLn and the extents in jkn. A work file written by one form and read by
 * another must give back the same points, lines, triangles and settings, even while another stream
 * has the file open. UpathAdd keeps the recent-file list and its menu item texts in step. KPnWrite
 * writes kPn rounded to jkn.keta_k digits. Temp gives every file a folder of its own.
 */
using System.IO;
using System.Linq;
using System.Text;
using VOL3DPnt;
using Xunit;

// 004: DXF, CSV, work file, recent files, grid-point CSV.
public class FileTests
{
    static string Temp(string name, string text)
    {
        string dir = Path.Combine(Path.GetTempPath(), "vol3d" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, name);
        // Passing null text only reserves a path in a new folder, for code that writes the file
        // itself.
        if (text != null) File.WriteAllText(path, text, Encoding.GetEncoding("Shift_JIS"));
        return path;
    }

    static string Dxf(params string[] pairs)
    {
        // DXF text is one group code or value per line, so the pairs are simply joined with
        // newlines.
        return string.Join("\n", pairs) + "\n";
    }

    [Fact]
    public void DxfEntitiesGivePointsAndLines() { Viewer.Run(DxfEntitiesGivePointsAndLinesBody); }

    static void DxfEntitiesGivePointsAndLinesBody()
    {
        // The header extents run from -100 to 1000, which is why the last POLYLINE at 5000 and
        // beyond is left out.
        string dxf = Dxf("0", "SECTION", "2", "HEADER", "9", "$EXTMIN", "10", "-100", "20", "-100", "9", "$EXTMAX", "10", "1000", "20", "1000", "0", "ENDSEC",
            "0", "SECTION", "2", "ENTITIES",
            "0", "POINT", "8", "0", "10", "1", "20", "2", "30", "3",
            "0", "LINE", "8", "0", "10", "10", "20", "10", "30", "4", "11", "20", "21", "10", "31", "5",
            "0", "LWPOLYLINE", "8", "0", "90", "3", "70", "1", "38", "6", "10", "30", "20", "30", "10", "40", "20", "30", "10", "40", "20", "40",
            "0", "POLYLINE", "8", "0", "66", "1", "70", "0", "10", "0", "20", "0", "30", "7",
            "0", "VERTEX", "8", "0", "10", "50", "20", "50", "30", "8",
            "0", "VERTEX", "8", "0", "10", "60", "20", "50",
            "0", "VERTEX", "8", "0", "10", "60", "20", "60", "30", "9",
            "0", "SEQEND",
            // a closed POLYLINE wholly outside the extents adds nothing
            "0", "POLYLINE", "8", "0", "66", "1", "70", "1",
            "0", "VERTEX", "8", "0", "10", "5000", "20", "5000",
            "0", "VERTEX", "8", "0", "10", "6000", "20", "5000",
            "0", "SEQEND", "0", "ENDSEC", "0", "EOF");
        using (MainForm f = Viewer.Form())
        {
            Assert.True(f.DXFRead(Temp("a.dxf", dxf)));
            // Nine points: one POINT, two LINE ends, three LWPOLYLINE vertices and three POLYLINE
            // vertices.
            Assert.Equal(9, f.oPn.Count);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { f.oPn[0].x, f.oPn[0].y, f.oPn[0].z });
            Assert.Equal(6.0, f.oPn[3].z);   // LWPOLYLINE elevation
            // oPn[7] is the POLYLINE's second vertex at (60, 50), which has no 30 code of its own.
            Assert.Equal(7.0, f.oPn[7].z);   // a vertex without its own height takes the POLYLINE's
            var lines = f.oLn.Select(l => l.p1 + "-" + l.p2).ToArray();
            // Point numbers start at 0 with the POINT, so the LINE is 1-2. The LWPOLYLINE, with
            // flag 70 set to 1, closes back 5-3. The open POLYLINE gives only 6-7 and 7-8.
            Assert.Equal(new[] { "1-2", "3-4", "4-5", "5-3", "6-7", "7-8" }, lines);
            Assert.Equal(1.0, f.jkn.Px1);
            // The extents come from the points that were kept, so Px1 = 1, Px2 = 60 and Pz2 = 9,
            // not the header values.
            Assert.Equal(60.0, f.jkn.Px2);
            Assert.Equal(9.0, f.jkn.Pz2);
        }
    }

    [Fact]
    public void CsvRowsGivePointsAndExtents() { Viewer.Run(CsvRowsGivePointsAndExtentsBody); }

    static void CsvRowsGivePointsAndExtentsBody()
    {
        using (MainForm f = Viewer.Form())
        {
            // Each row is number, x, y, z with a trailing comma.
            Assert.True(f.CSVRead(Temp("p.csv", "0,10,20,5,\n1,30,40,7,\n2,15,45,9,\n")));
            Assert.Equal(3, f.oPn.Count);
            Assert.Equal(new[] { 10.0, 30.0, 20.0, 45.0, 5.0, 9.0 }, new[] { f.jkn.Px1, f.jkn.Px2, f.jkn.Py1, f.jkn.Py2, f.jkn.Pz1, f.jkn.Pz2 });
            Assert.Equal(5.0, f.jkn.Uz1);
            Assert.Equal(9.001, f.jkn.Uz2, 9);
            Assert.Equal(new[] { 4.0, 10.0 }, new[] { f.jkn.Gz1, f.jkn.Gz2 });

            var box = Programs.PressLater("^OK$");
            // A non-numeric x makes the read fail and show a box with an OK button, which the
            // answering process presses.
            Assert.False(f.CSVRead(Temp("bad.csv", "0,10,20,5,\n1,abc,40,7,\n")));
            box.WaitForExit();
        }
    }

    [Fact]
    public void WorkFileWrittenAndReadBackIsEqual() { Viewer.Run(WorkFileWrittenAndReadBackIsEqualBody); }

    static void WorkFileWrittenAndReadBackIsEqualBody()
    {
        string path = Temp("w.vp4", null);
        using (MainForm f = Viewer.Form())
        {
            f.oPn.AddRange(new[] { new Point(0, 0, 0, 1), new Point(1, 10, 0, 2), new Point(2, 0, 10, 3), new Point(3, 10, 10, 4) });
            f.sPn.AddRange(f.oPn.Select(p => new Point(p.n, p.x, p.y, p.z) { sw = 1 }));
            f.oLn.Add(new SLine(0, 3));
            f.sLn.Add(new SLine(0, 3));
            f.sTr.Add(new STri(0, 1, 3));
            f.sTr.Add(new STri(0, 3, 2));
            f.jkn.NearDist = 0.25;
            f.jkn.Knx = 7;
            f.jkn.GridType = 1;
            Assert.True(f.WkFWrite(path));
        }
        using (MainForm g = Viewer.Form())
        // another program has the work file open for reading
        using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            var box = Programs.PressLater("^OK$");
            bool read = g.WkFRead(path);
            // Whether or not a box came up, the answering process is stopped so it does not
            // outlive this check.
            if (!box.HasExited) box.Kill();
            Assert.True(read);
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, g.oPn.Select(p => p.z));
            Assert.Equal(new[] { 1, 1, 1, 1 }, g.sPn.Select(p => p.sw));
            Assert.Equal("0-3", g.oLn[0].p1 + "-" + g.oLn[0].p2);
            Assert.Single(g.sLn);
            Assert.Equal(new[] { "0,1,3", "0,3,2" }, g.sTr.Select(t => t.p1 + "," + t.p2 + "," + t.p3));
            // The two triangles over four points have five edges, four sides and the shared
            // diagonal 0-3, and tLn holds five entries. jTr holds one entry per triangle.
            Assert.Equal(5, g.tLn.Count);
            Assert.Equal(2, g.jTr.Count);
            Assert.Equal(0.25, g.jkn.NearDist);
            Assert.Equal(7, g.jkn.Knx);
            Assert.Equal(1, g.jkn.GridType);
        }
    }

    [Fact]
    public void RecentListKeepsOrderWithoutRepeats() { Viewer.Run(RecentListKeepsOrderWithoutRepeatsBody); }

    static void RecentListKeepsOrderWithoutRepeatsBody()
    {
        using (MainForm f = Viewer.Form())
        {
            foreach (string p in new[] { "a", "b", "c", "d", "e", "f", "b" }) f.UpathAdd(p);
            // The newest path is first, only five are kept, and adding b again moves it to the
            // front instead of adding it twice, so a falls off.
            Assert.Equal(new[] { "b", "f", "e", "d", "c" }, f.env.upath);
            var item = (System.Windows.Forms.ToolStripMenuItem)Viewer.Get(f, "Upath2ToolStripMenuItem");
            // The second recent-file menu item shows the second entry, f.
            Assert.Equal("f", item.Text);
        }
    }

    [Fact]
    public void GridPointsAreWrittenWithTheirDigits() { Viewer.Run(GridPointsAreWrittenWithTheirDigitsBody); }

    static void GridPointsAreWrittenWithTheirDigitsBody()
    {
        string path = Temp("k.csv", null);
        using (MainForm f = Viewer.Form())
        {
            f.kPn.Add(new KPoint(1, 2, 10, 20, 5.12345));
            f.jkn.keta_k = 2;
            Assert.True(f.KPnWrite(path));
        }
        // With keta_k = 2, 5.12345 is written as 5.12, and the line ends with a comma like the
        // input CSV.
        Assert.Equal(new[] { "1,2,10,20,5.12," }, File.ReadAllLines(path));
    }
}
