using System;
using System.Linq;
using VOL3DPnt;
using Xunit;

// 004: thinning, triangulation with and without breaklines, grid heights, the licence check.
public class AnalysisTests
{
    static double Plane(double x, double y) { return 5 + 0.1 * x + 0.2 * y; }

    // The edges of the square 0..100 every 2 units (the mesh's outer triangles reach only 1 unit
    // beyond the data, so a sparse edge would be bitten into) and points inside, all on the plane.
    static MainForm PlanePoints()
    {
        MainForm f = Viewer.Form();
        var rnd = new Random(1);
        for (int k = 0; k < 50; k++)
        {
            foreach (var p in new[] { new[] { 2 * k, 0 }, new[] { 100, 2 * k }, new[] { 100 - 2 * k, 100 }, new[] { 0, 100 - 2 * k } })
                f.oPn.Add(new Point(f.oPn.Count, p[0], p[1], Plane(p[0], p[1])));
        }
        for (int k = 0; k < 60; k++)
        {
            double x = 2 + 96 * rnd.NextDouble(), y = 2 + 96 * rnd.NextDouble();
            f.oPn.Add(new Point(f.oPn.Count, x, y, Plane(x, y)));
        }
        f.PointRange();
        return f;
    }

    static void Triangulate(MainForm f)
    {
        var w = Viewer.Worker();
        if (f.sLn.Count == 0) Assert.True(f.TriangleCreate(w, Viewer.Args()));
        else Assert.True(f.TriangleCreateS(w, Viewer.Args()));
        f.HugeTriRemove();
    }

    static double Area(Point a, Point b, Point c)
    {
        return Math.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
    }

    [Fact]
    public void PlanePointsGiveADelaunayMeshAndThePlanesHeights() { Viewer.Run(PlanePointsGiveADelaunayMeshAndThePlanesHeightsBody); }

    static void PlanePointsGiveADelaunayMeshAndThePlanesHeightsBody()
    {
        using (MainForm f = PlanePoints())
        {
            Assert.True(f.PointCheck(Viewer.Worker(), Viewer.Args()));
            Assert.Equal(260, f.sPn.Count);
            Triangulate(f);
            var tris = f.sTr.Where(t => t.p1 >= 0).ToList();
            Assert.InRange(tris.Sum(t => Area(f.sPn[t.p1], f.sPn[t.p2], f.sPn[t.p3])), 9999.9, 10000.1);
            foreach (var t in tris)
            {
                t.OuterCircle(f.sPn[t.p1], f.sPn[t.p2], f.sPn[t.p3]);
                Assert.DoesNotContain(f.sPn, p => t.cp.Dist(p) < t.cr * (1 - 1e-9) - 1e-6);
            }
            // grid heights, both grid types, numbered alike
            f.jkn.Ksx = 5; f.jkn.Ksy = 5; f.jkn.Knx = 5; f.jkn.Kny = 5; f.jkn.Kdx = 20; f.jkn.Kdy = 20; f.jkn.Krt = 0;
            f.jkn.Ki = 10; f.jkn.Kj = 1; f.jkn.KZh = 0;
            string[] grids = new string[3];
            foreach (int type in new[] { 1, 2 })
            {
                f.jkn.GridType = type;
                Viewer.Call(f, "backgroundWorker3_DoWork", Viewer.Worker(), Viewer.Args());
                Assert.Equal(25, f.kPn.Count);
                foreach (var k in f.kPn) Assert.Equal(Plane(k.x, k.y), k.z, 4);
                grids[type] = string.Join(";", f.kPn.Select(k => k.i + "," + k.j + "," + k.x + "," + k.y));
            }
            Assert.Equal(grids[1], grids[2]);
            Assert.Equal("10,1", f.kPn[0].i + "," + f.kPn[0].j);
            Assert.Equal("6,5", f.kPn[24].i + "," + f.kPn[24].j);
            // a grid point outside the surface gets no height
            double z = 0;
            Assert.False(f.GetHeight(-5, 50, ref z));
            f.jkn.Ksx = -15;
            Viewer.Call(f, "backgroundWorker3_DoWork", Viewer.Worker(), Viewer.Args());
            Assert.Equal(20, f.kPn.Count);
        }
    }

    [Fact]
    public void BreaklineAcrossTheDataEndsUpAsAnEdge() { Viewer.Run(BreaklineAcrossTheDataEndsUpAsAnEdgeBody); }

    static void BreaklineAcrossTheDataEndsUpAsAnEdgeBody()
    {
        using (MainForm f = PlanePoints())
        {
            // from corner (0,0) to (0,100)'s neighbour on the top edge: crosses many Delaunay edges
            f.oLn.Add(new SLine(0, 2 + 4 * 45));
            Assert.True(f.SLineCheck(Viewer.Worker(), Viewer.Args()));
            Assert.Single(f.sLn);
            Triangulate(f);
            TLine l = new TLine(0, 0, -1, -1);
            Assert.True(f.get_ln(f.sLn[0].p1, f.sLn[0].p2, ref l));
            Assert.True(l.t1 >= 0 && l.t2 >= 0);
        }
    }

    [Fact]
    public void JobsOnTheFormsWorkersEndAsTheWorkerDid() { Viewer.Run(JobsOnTheFormsWorkersEndAsTheWorkerDidBody); }

    static void JobsOnTheFormsWorkersEndAsTheWorkerDidBody()
    {
        using (MainForm f = PlanePoints())
        {
            Assert.True(f.PointCheck(Viewer.Worker(), Viewer.Args()));
            Assert.True(f.TriangleCreate(Viewer.Worker(), Viewer.Args()));
            // a triangulation that failed leaves no mesh and no change to save
            Viewer.Call(f, "backgroundWorker1_RunWorkerCompleted", null, new System.ComponentModel.RunWorkerCompletedEventArgs(null, new InvalidOperationException(), false));
            Assert.Empty(f.sTr);
            Assert.Equal(0, f.env.vdtch);

            // the grid job on its own worker touches the form only from the form's thread
            Triangulate(f);
            f.jkn.Ksx = 5; f.jkn.Ksy = 5; f.jkn.Knx = 5; f.jkn.Kny = 5; f.jkn.Kdx = 20; f.jkn.Kdy = 20; f.jkn.GridType = 1;
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                var w = (System.ComponentModel.BackgroundWorker)Viewer.Get(f, "backgroundWorker3");
                bool done = false;
                w.RunWorkerCompleted += (o, e) => done = true;
                w.RunWorkerAsync();
                for (int i = 0; i < 3000 && !done; i++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                Assert.Equal(25, f.kPn.Count);
            }
            finally { System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false; }
        }
    }

    [Fact]
    public void NearPointsAndHeightsOutOfRangeAreThinned() { Viewer.Run(NearPointsAndHeightsOutOfRangeAreThinnedBody); }

    static void NearPointsAndHeightsOutOfRangeAreThinnedBody()
    {
        using (MainForm f = Viewer.Form())
        {
            // 0 is near 1 and 2, which are not near each other
            f.oPn.AddRange(new[] {
                new Point(0, 0, 0, 5), new Point(1, 0.05, 0.08, 6), new Point(2, 0.06, -0.05, 4), new Point(3, 10, 0, 5),
                new Point(4, 20, 0, 0), new Point(5, 30, 0, 99), new Point(6, 40, 0, 5) });
            f.jkn.Uz1 = 1; f.jkn.Uz2 = 50; f.jkn.NearSW = 1; f.jkn.NearDist = 0.1;
            Assert.True(f.PointCheck(Viewer.Worker(), Viewer.Args()));
            // of two near points the higher stays, and a dropped one drops no other; the heights
            // 0 and 99 are out of range
            Assert.Equal(new[] { 1, 2, 3, 6 }, f.sPn.Select(p => p.n));
        }
    }

    [Fact]
    public void LicenceCheckRefusesAndTheJobsStopThere() { Viewer.Run(LicenceCheckRefusesAndTheJobsStopThereBody); }

    static void LicenceCheckRefusesAndTheJobsStopThereBody()
    {
        Assert.False(Protect.check_key(0));
        using (MainForm f = PlanePoints())
        {
            Viewer.Click(f, "PointToolStripMenuItem_Click");
            Assert.Empty(f.sPn);
        }
    }
}
