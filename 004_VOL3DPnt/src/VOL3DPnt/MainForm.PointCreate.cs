using System;
using System.Windows.Forms;

namespace VOL3DPnt {
    public partial class MainForm : Form {
        //--- テスト点の発生：今の点範囲の中に n 点を乱数で作る ---
        public void PointCreate(int n) {
            double x1 = jkn.Px1, x2 = jkn.Px2;
            double y1 = jkn.Py1, y2 = jkn.Py2;
            double z1 = jkn.Pz1, z2 = jkn.Pz2;
            //範囲が無い向きは 0～100
            if (x2 <= x1) { x1 = 0; x2 = 100; }
            if (y2 <= y1) { y1 = 0; y2 = 100; }
            if (z2 <= z1) { z1 = 0; z2 = 100; }
            Random rnd = new Random();
            oPn.Clear();
            for (int i = 0; i < n; i++) {
                double x = x1 + (x2 - x1) * rnd.NextDouble();
                double y = y1 + (y2 - y1) * rnd.NextDouble();
                double z = z1 + (z2 - z1) * rnd.NextDouble();
                oPn.Add(new Point(i, x, y, z));
            }
            //範囲・有効高さ・グラデーション範囲はファイル読込と同じく決める
            PointRange();
        }
    }
}
