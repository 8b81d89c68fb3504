using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace VOL3DPnt {
    public partial class MainForm : Form {
        //--- 辺の索引：両端点（小,大）→ tLn の位置。tLn が外で消されたら作り直す ---
        private Dictionary<long, int> lnIdx = new Dictionary<long, int>();
        private List<TLine> lnList;
        private int lnCount;
        private static readonly Comparer<SLine> slnComparer = Comparer<SLine>.Create(SLine.CompareL);

        private static long LnKey(int p1, int p2) {
            return ((long)Math.Min(p1, p2) << 32) | (uint)Math.Max(p1, p2);
        }

        private void LnIndexCheck() {
            if (lnList == tLn && lnCount == tLn.Count) return;
            lnIdx.Clear();
            for (int i = 0; i < tLn.Count; i++) {
                if (tLn[i].p1 >= 0) lnIdx[LnKey(tLn[i].p1, tLn[i].p2)] = i;
            }
            lnList = tLn;
            lnCount = tLn.Count;
        }

        //辺 a-b に三角形 t（対頂点 far）を登録
        private void put_ln(int a, int b, int far, int t) {
            long k = LnKey(a, b);
            int i;
            if (!lnIdx.TryGetValue(k, out i)) {
                i = tLn.Count;
                tLn.Add(new TLine(Math.Min(a, b), Math.Max(a, b), -1, -1));
                lnIdx[k] = i;
                lnCount = tLn.Count;
            }
            TLine l = tLn[i];
            l.p1 = Math.Min(a, b);
            if (l.t1 < 0) {
                l.t1 = t; l.n1 = far;
            } else {
                l.t2 = t; l.n2 = far;
            }
        }

        //辺 a-b から三角形 t を外す。三角形の無くなった辺は描かない（p1 = -1）
        private void del_ln(int a, int b, int t) {
            int i;
            if (!lnIdx.TryGetValue(LnKey(a, b), out i)) return;
            TLine l = tLn[i];
            if (l.t1 == t) {
                l.t1 = -1; l.n1 = -1;
            } else if (l.t2 == t) {
                l.t2 = -1; l.n2 = -1;
            }
            if (l.t1 < 0 && l.t2 < 0) l.p1 = -1;
        }

        public void put_ln3(int p1, int p2, int p3, int t) {
            LnIndexCheck();
            put_ln(p1, p2, p3, t);
            put_ln(p2, p3, p1, t);
            put_ln(p3, p1, p2, t);
        }

        public void del_ln3(int p1, int p2, int p3, int t) {
            LnIndexCheck();
            del_ln(p1, p2, t);
            del_ln(p2, p3, t);
            del_ln(p3, p1, t);
        }

        //辺 p1-p2（向きは問わない）を探す
        public bool get_ln(int p1, int p2, ref TLine l) {
            LnIndexCheck();
            int i;
            if (!lnIdx.TryGetValue(LnKey(p1, p2), out i) || tLn[i].p1 < 0) return false;
            TLine f = tLn[i];
            l.p1 = f.p1; l.p2 = f.p2; l.t1 = f.t1; l.t2 = f.t2; l.n1 = f.n1; l.n2 = f.n2;
            return true;
        }

        //p1-p2 が指定線（sLn、CompareL順）か
        public bool find_Sln(int p1, int p2) {
            return sLn.BinarySearch(new SLine(Math.Min(p1, p2), Math.Max(p1, p2)), slnComparer) >= 0;
        }

        //--- 重心X索引（jTr は x の昇順）---
        public int find_trJ(double x) {
            int lo = 0, hi = jTr.Count;
            while (lo < hi) {
                int mid = (lo + hi) / 2;
                if (jTr[mid].x < x) lo = mid + 1; else hi = mid;
            }
            return Math.Max(0, Math.Min(lo, jTr.Count - 1));
        }

        public void put_trJ(double x, int t) {
            int k = find_trJ(x);
            if (k < jTr.Count && jTr[k].x < x) k++;
            jTr.Insert(k, new JTri(x, t));
        }

        public void del_trJ(double x, int t) {
            double eps = 1e-9 * (1 + Math.Abs(x));
            int k = find_trJ(x - eps);
            for (; k < jTr.Count && jTr[k].x <= x + eps; k++) {
                if (jTr[k].t == t) {
                    jTr.RemoveAt(k);
                    return;
                }
            }
            k = jTr.FindIndex(j => j.t == t);
            if (k >= 0) jTr.RemoveAt(k);
        }

        //--- 幾何 ---
        private static double Cross(double ax, double ay, double bx, double by, double px, double py) {
            return (bx - ax) * (py - ay) - (by - ay) * (px - ax);
        }

        private static bool InTri(Point a, Point b, Point c, double x, double y) {
            double d1 = Cross(a.x, a.y, b.x, b.y, x, y);
            double d2 = Cross(b.x, b.y, c.x, c.y, x, y);
            double d3 = Cross(c.x, c.y, a.x, a.y, x, y);
            bool neg = d1 < 0 || d2 < 0 || d3 < 0;
            bool pos = d1 > 0 || d2 > 0 || d3 > 0;
            return !(neg && pos);
        }

        //点 s が三角形 p1 p2 p3 の内側または辺上にあるか
        public bool TriInOut(int p1, int p2, int p3, int s) {
            return InTri(sPn[p1], sPn[p2], sPn[p3], sPn[s].x, sPn[s].y);
        }

        //点 a が線 b-c のどちら側にあるか（符号）
        public double GaiSeki(int a, int b, int c) {
            return Cross(sPn[b].x, sPn[b].y, sPn[c].x, sPn[c].y, sPn[a].x, sPn[a].y);
        }

        //線分 1-2 と線分 3-4 が交差するか
        public bool KtnCheck(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4) {
            return Cross(x3, y3, x4, y4, x1, y1) * Cross(x3, y3, x4, y4, x2, y2) < 0
                && Cross(x1, y1, x2, y2, x3, y3) * Cross(x1, y1, x2, y2, x4, y4) < 0;
        }

        //--- 消された三角形（p1 = -1）や範囲外の頂点を持つものは使わない ---
        private bool TriValid(STri t) {
            return !(t.p1 < 0 || t.p1 >= sPn.Count || t.p2 < 0 || t.p2 >= sPn.Count || t.p3 < 0 || t.p3 >= sPn.Count);
        }

        //--- 三角形 t の (x,y) での高さ（t は TriValid）---
        private bool TriHeight(STri t, double x, double y, ref double z) {
            Point a = sPn[t.p1], b = sPn[t.p2], c = sPn[t.p3];
            if (!InTri(a, b, c, x, y)) return false;
            double nx = (b.y - a.y) * (c.z - a.z) - (b.z - a.z) * (c.y - a.y);
            double ny = (b.z - a.z) * (c.x - a.x) - (b.x - a.x) * (c.z - a.z);
            double nz = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
            if (nz == 0) return false;
            z = a.z - (nx * (x - a.x) + ny * (y - a.y)) / nz;
            return true;
        }

        //--- 三角網上の (x,y) の高さ。面の外は false ---
        public bool GetHeight(double x, double y, ref double z) {
            for (int t = 0; t < sTr.Count; t++) {
                if (TriValid(sTr[t]) && TriHeight(sTr[t], x, y, ref z)) return true;
            }
            return false;
        }

        //--- 格子点を三角形ごとに求める（GridType 2）---
        public bool GetHeight2(BackgroundWorker bgWorker, DoWorkEventArgs e) {
            double dspC = Math.Cos(jkn.Krt * PAI / 180d);
            double dspS = Math.Sin(jkn.Krt * PAI / 180d);
            KPoint[] found = new KPoint[jkn.Knx * jkn.Kny];
            int rc = sTr.Count / 100 + 1;
            for (int t = 0; t < sTr.Count; t++) {
                if (bgWorker.CancellationPending) {
                    e.Cancel = true;
                    return false;
                }
                if (t % rc == rc - 1) {
                    bgWorker.ReportProgress(t / rc);
                }
                STri tr = sTr[t];
                if (!TriValid(tr)) continue;
                //格子座標（i,j）での三角形の範囲
                double imin = double.MaxValue, imax = double.MinValue, jmin = double.MaxValue, jmax = double.MinValue;
                foreach (int p in new int[] { tr.p1, tr.p2, tr.p3 }) {
                    double u = ((sPn[p].x - jkn.Ksx) * dspC + (sPn[p].y - jkn.Ksy) * dspS) / jkn.Kdx;
                    double v = (-(sPn[p].x - jkn.Ksx) * dspS + (sPn[p].y - jkn.Ksy) * dspC) / jkn.Kdy;
                    imin = Math.Min(imin, u); imax = Math.Max(imax, u);
                    jmin = Math.Min(jmin, v); jmax = Math.Max(jmax, v);
                }
                for (int j = Math.Max(0, (int)Math.Ceiling(jmin)); j <= Math.Min(jkn.Kny - 1, (int)Math.Floor(jmax)); j++) {
                    for (int i = Math.Max(0, (int)Math.Ceiling(imin)); i <= Math.Min(jkn.Knx - 1, (int)Math.Floor(imax)); i++) {
                        if (found[j * jkn.Knx + i] != null) continue;
                        double vx = jkn.Ksx + i * jkn.Kdx * dspC - j * jkn.Kdy * dspS;
                        double vy = jkn.Ksy + i * jkn.Kdx * dspS + j * jkn.Kdy * dspC;
                        double vz = 0d;
                        if (TriHeight(tr, vx, vy, ref vz)) {
                            int ii = (jkn.KZh == 0) ? jkn.Ki - j : (jkn.KZh == 1) ? jkn.Ki + j : jkn.Ki + i;
                            int jj = (jkn.KZh == 0 || jkn.KZh == 1) ? jkn.Kj + i : jkn.Kj + j;
                            found[j * jkn.Knx + i] = new KPoint(ii, jj, vx, vy, vz);
                        }
                    }
                }
            }
            //もう一方の分岐と同じ順（j、i の順）に並べる
            foreach (KPoint k in found) {
                if (k != null) kPn.Add(k);
            }
            return true;
        }
    }
}
