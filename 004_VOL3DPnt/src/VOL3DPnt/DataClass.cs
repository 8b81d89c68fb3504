/*
 * Plain data holders for the application. These are the conditions (Cjkn), environment (Denv) and
 * volume settings (Cvol), plus the geometry records: points, specified lines, triangles, triangle
 * edges, grid points and a centroid-X index. Lines, triangles and edges refer to points by int
 * indexes rather than by reference. Clone methods give the dialogs editable copies.
 */
using System;
using System.Collections.Generic;

namespace VOL3DPnt {
    //条件（作業ファイルに保存）
    public class Cjkn {
        public double Px1, Px2, Py1, Py2, Pz1, Pz2;     //点範囲
        public double Uz1, Uz2;                         //有効高さ範囲
        public double Gz1, Gz2;                         //グラデーション高さ範囲
        public int PDispSW, LDispSW, SDispSW, KDispSW;  //表示スイッチ
        public int SlineSW, SlineKB, NearSW;            //指定線・近接点スイッチ
        public double NearDist;                         //近接点間引き幅
        public double Ksx, Ksy;                         //格子開始位置
        public int Knx, Kny;                            //格子分割数
        public double Kdx, Kdy, Krt;                    //格子間隔・回転角
        public int Ki, Kj, KDs, KZh, keta_k;            //格子番号・方向・桁数
        public int GridType;                            //格子形態
        public double GridDist;                         //格子間隔大
        public int DXFextSW, DXFentSW, DXFmmSW, CSVtypeSW;
        public string CSVinTime, DXFinTime, WkFinTime, WkFoutTime, sPnTime, sTrTime, KSHTime;

        /// <summary>
        /// MemberwiseClone is enough here because the fields are value types and immutable strings.
        /// </summary>
        public Cjkn Clone() {
            return (Cjkn)MemberwiseClone();
        }
    }

    //環境（VOL3DPnt.envに保存）
    public class Denv {
        public int vdtch, mstch;
        public string vpath, ipath, iname, dpath, dname, cpath, cname, fpath, fname;
        public int edit_mode, mouse_mode;
        public int msx, msy, mex, mey;                  //マウス矩形（画面座標）
        public int venv_type;
        public string[] upath = new string[5];          //最近使ったファイル

        /// <summary>
        /// The upath array is copied as well. Otherwise the copy and the original would share one
        /// recent-files array.
        /// </summary>
        public Denv Clone() {
            Denv d = (Denv)MemberwiseClone();
            d.upath = (string[])upath.Clone();
            return d;
        }
    }

    //土量計算条件
    public class Cvol {
        public string Ppath, Gpath, Kpath, Bpath;
        public int PDs, GDs;
        public double Kd_I, Kd_J, KZh, Ksx, Ksy;
        public int vol_switch, keta_v, B_i, B_j;
        public double Bv, Cv;                           //盛土量・切土量

        /// <summary>
        /// A shallow copy, used by CalVolume so that edits stay off volSub until OK.
        /// </summary>
        public Cvol Clone() {
            return (Cvol)MemberwiseClone();
        }
    }

    public class DCenv {
        public Denv DenvSub;
        public Cvol CvolSub;
    }

    public class Point {
        public int n;
        public double x, y, z;
        public int sw;

        public Point() { }

        public Point(int n, double x, double y, double z) {
            this.n = n; this.x = x; this.y = y; this.z = z;
        }

        /// <summary>
        /// A Comparison&lt;Point&gt; that orders points by x only.
        /// </summary>
        public static int CompareX(Point a, Point b) {
            return a.x.CompareTo(b.x);
        }

        //平面距離
        public double Dist(Point p) {
            double dx = x - p.x;
            double dy = y - p.y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }

    public class SLine {
        public int p1, p2;

        public SLine(int p1, int p2) {
            this.p1 = p1; this.p2 = p2;
        }

        /// <summary>
        /// Orders lines by p1, then by p2.
        /// </summary>
        public static int CompareL(SLine a, SLine b) {
            if (a.p1 != b.p1) return a.p1.CompareTo(b.p1);
            return a.p2.CompareTo(b.p2);
        }
    }

    public class STri {
        public int p1, p2, p3;
        public Point cp = new Point();                  //外心
        public double cr;                               //外接円半径
        public Point jp = new Point();                  //重心

        public STri(int p1, int p2, int p3) {
            this.p1 = p1; this.p2 = p2; this.p3 = p3;
        }

        /// <summary>
        /// Sets jp to the centroid, z included. It then solves for the circumcentre relative to
        /// point a, where d is twice the cross product of the two edges. For example, a(0,0),
        /// b(2,0), c(0,2) give d = 8 and b2 = c2 = 4, so cp is (1,1) and cr is √2. A zero d means
        /// the points are collinear. In that case the centre becomes the centroid and cr becomes
        /// MaxValue.
        /// </summary>
        public void OuterCircle(Point a, Point b, Point c) {
            jp = new Point(-1, (a.x + b.x + c.x) / 3, (a.y + b.y + c.y) / 3, (a.z + b.z + c.z) / 3);
            double bx = b.x - a.x, by = b.y - a.y;
            double cx = c.x - a.x, cy = c.y - a.y;
            double d = 2 * (bx * cy - by * cx);
            if (d == 0) {
                //縮退三角形：外接円は無限大
                cp = new Point(-1, jp.x, jp.y, 0);
                cr = double.MaxValue;
                return;
            }
            double b2 = bx * bx + by * by;
            double c2 = cx * cx + cy * cy;
            cp = new Point(-1, a.x + (cy * b2 - by * c2) / d, a.y + (bx * c2 - cx * b2) / d, 0);
            cr = cp.Dist(a);
        }
    }

    //三角形の辺：両側の三角形 t1,t2 とその対頂点 n1,n2（無い側は-1）
    public class TLine {
        /// <summary>
        /// n1 and n2 start at −1, so an opposite vertex counts as missing until it is assigned.
        /// </summary>
        public int p1, p2, t1, t2, n1 = -1, n2 = -1;

        public TLine(int p1, int p2, int t1, int t2) {
            this.p1 = p1; this.p2 = p2; this.t1 = t1; this.t2 = t2;
        }
    }

    public class PLine {
        public int p1, p2, p3;

        public PLine(int p1, int p2, int p3) {
            this.p1 = p1; this.p2 = p2; this.p3 = p3;
        }
    }

    //格子点
    public class KPoint {
        public int i, j;
        public double x, y, z;

        public KPoint(int i, int j, double x, double y, double z) {
            this.i = i; this.j = j; this.x = x; this.y = y; this.z = z;
        }
    }

    //三角形の重心X索引
    public class JTri {
        /// <summary>
        /// x is a triangle's centroid X and t is that triangle's index.
        /// </summary>
        public double x;
        public int t;

        public JTri(double x, int t) {
            this.x = x; this.t = t;
        }
    }
}
