/*
 * Earthwork volume dialog over a rectangular mesh. Mesh conditions come from volSub (or a new
 * Cvol) and are shown in text boxes. Calculate and OK parse them into a copy through
 * JokenForm.GetD and GetI. Calc samples the owner MainForm's triangulated surface at each cell
 * centre through GetHeight and adds cut and fill against the plan height. OK also stores the copy
 * back in volSub. Any edit to a box redraws the mesh range label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VOL3DPnt {
    //--- 土量計算：メッシュの中心の高さ（三角網）と計画高の差で切土・盛土を求める ---
    public class CalVolume : Form {
        public Denv envSub;
        /// <summary>
        /// Holds the input conditions when the dialog opens. After OK it holds the entered
        /// conditions together with the computed Cv and Bv.
        /// </summary>
        public Cvol volSub;

        private MainForm owner;
        private TextBox Ksx, Ksy, Kd_I, Kd_J, B_i, B_j, KZh, keta_v;
        private TextBox Cv, Bv, Sv, OutCount;
        private Label RangeLabel, MeshLabel;
        private Button CalcButton, OKButton, CanButton;

        public CalVolume(MainForm owner) {
            this.owner = owner;
            Text = "土量計算";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(540, 560);

            //メッシュ条件
            GroupBox g1 = new GroupBox { Text = "メッシュ", Location = new System.Drawing.Point(10, 10), Size = new Size(520, 330) };
            int y = 24;
            Ksx = Box(g1, "Ksx", "メッシュ開始位置　X", ref y);
            Ksy = Box(g1, "Ksy", "メッシュ開始位置　Y", ref y);
            Kd_I = Box(g1, "Kd_I", "メッシュ間隔　X", ref y);
            Kd_J = Box(g1, "Kd_J", "メッシュ間隔　Y", ref y);
            B_i = Box(g1, "B_i", "メッシュ数　X", ref y);
            B_j = Box(g1, "B_j", "メッシュ数　Y", ref y);
            KZh = Box(g1, "KZh", "計画高（基準の高さ）", ref y);
            keta_v = Box(g1, "keta_v", "土量の表示桁数（小数）", ref y);
            RangeLabel = new Label { Name = "RangeLabel", AutoSize = true, Location = new System.Drawing.Point(12, y + 4) };
            MeshLabel = new Label { Name = "MeshLabel", AutoSize = true, Location = new System.Drawing.Point(12, y + 26) };
            g1.Controls.Add(RangeLabel);
            g1.Controls.Add(MeshLabel);
            Controls.Add(g1);

            //結果
            GroupBox g2 = new GroupBox { Text = "結果", Location = new System.Drawing.Point(10, 350), Size = new Size(520, 160) };
            y = 24;
            Cv = Result(g2, "Cv", "切土量（計画高より上）", ref y);
            Bv = Result(g2, "Bv", "盛土量（計画高より下）", ref y);
            Sv = Result(g2, "Sv", "差引（切土－盛土）", ref y);
            OutCount = Result(g2, "OutCount", "三角網の外のメッシュ数（除外）", ref y);
            Controls.Add(g2);

            //ボタン
            CalcButton = new Button { Name = "CalcButton", Text = "計算", Location = new System.Drawing.Point(10, 520), Size = new Size(100, 30) };
            OKButton = new Button { Name = "OKButton", Text = "OK", Location = new System.Drawing.Point(320, 520), Size = new Size(95, 30) };
            CanButton = new Button { Name = "CanButton", Text = "キャンセル", Location = new System.Drawing.Point(425, 520), Size = new Size(105, 30), DialogResult = DialogResult.Cancel };
            CalcButton.Click += CalcButton_Click;
            OKButton.Click += OKButton_Click;
            Controls.Add(CalcButton);
            Controls.Add(OKButton);
            Controls.Add(CanButton);
            AcceptButton = OKButton;
            CancelButton = CanButton;

            Load += CalVolume_Load;
        }

        /// <summary>
        /// Uses the shared JokenForm layout with a wider column (x 330, width 176). It hooks
        /// TextChanged so that every box, result boxes included, refreshes the mesh range text.
        /// </summary>
        private TextBox Box(Control parent, string name, string label, ref int y) {
            TextBox t = JokenForm.Box(parent, name, label, ref y, 330, 176);
            t.TextChanged += (s, e) => MeshDisp();
            return t;
        }

        /// <summary>
        /// Result boxes reuse Box and are then made read-only and left out of tab order.
        /// </summary>
        private TextBox Result(Control parent, string name, string label, ref int y) {
            TextBox t = Box(parent, name, label, ref y);
            t.ReadOnly = true;
            t.TabStop = false;
            return t;
        }

        //--- 表示 ---
        private void CalVolume_Load(object sender, EventArgs e) {
            Cvol v = volSub ?? new Cvol();
            Ksx.Text = v.Ksx.ToString(); Ksy.Text = v.Ksy.ToString();
            Kd_I.Text = v.Kd_I.ToString(); Kd_J.Text = v.Kd_J.ToString();
            B_i.Text = v.B_i.ToString(); B_j.Text = v.B_j.ToString();
            KZh.Text = v.KZh.ToString(); keta_v.Text = v.keta_v.ToString();
            // The point range is shown only when the owner has triangles in sTr. Otherwise a note
            // says the calculation follows triangulation.
            if (owner != null && owner.sTr.Count > 0) {
                Cjkn j = owner.jkn;
                RangeLabel.Text = "点範囲　X " + j.Px1.ToString("F3") + " ～ " + j.Px2.ToString("F3") + "　Y " + j.Py1.ToString("F3") + " ～ " + j.Py2.ToString("F3");
            } else {
                RangeLabel.Text = "三角網がありません（三角形分割のあとで計算します）";
            }
            // nout −1 leaves the excluded-count box empty, because no calculation has run yet.
            ResultDisp(v, -1);
            MeshDisp();
        }

        //メッシュの範囲
        private void MeshDisp() {
            double sx, sy, dx, dy;
            int ni, nj;
            // TextChanged can fire before MeshLabel is created in the constructor. This guard
            // skips those calls.
            if (MeshLabel == null) return;
            if (double.TryParse(Ksx.Text, out sx) && double.TryParse(Ksy.Text, out sy) && double.TryParse(Kd_I.Text, out dx)
                && double.TryParse(Kd_J.Text, out dy) && int.TryParse(B_i.Text, out ni) && int.TryParse(B_j.Text, out nj)) {
                // The far edge is start + count × spacing. For example, Ksx 100, B_i 10 and Kd_I 5
                // show X 100.000 ～ 150.000.
                MeshLabel.Text = "メッシュ範囲　X " + sx.ToString("F3") + " ～ " + (sx + ni * dx).ToString("F3") + "　Y " + sy.ToString("F3") + " ～ " + (sy + nj * dy).ToString("F3");
            } else {
                MeshLabel.Text = "メッシュ範囲　－";
            }
        }

        private void ResultDisp(Cvol v, int nout) {
            // Digit counts outside 0–15 fall back to 4 decimals.
            int k = (v.keta_v >= 0 && v.keta_v <= 15) ? v.keta_v : 4;
            Cv.Text = v.Cv.ToString("F" + k);
            Bv.Text = v.Bv.ToString("F" + k);
            Sv.Text = (v.Cv - v.Bv).ToString("F" + k);
            // The total cell count is multiplied as long so that large B_i × B_j does not overflow
            // int. For example, 3 outside of 10×20 shows "3 / 200".
            OutCount.Text = (nout >= 0) ? nout.ToString("N0") + " / " + ((long)v.B_i * v.B_j).ToString("N0") : "";
        }

        //--- 土量の計算：面の外のメッシュ数を返し、v.Cv v.Bv に入れる ---
        public int Calc(Cvol v) {
            double cv = 0, bv = 0;
            int nout = 0;
            double a = v.Kd_I * v.Kd_J;
            for (int j = 0; j < v.B_j; j++) {
                double cy = v.Ksy + (j + 0.5) * v.Kd_J;
                for (int i = 0; i < v.B_i; i++) {
                    double cx = v.Ksx + (i + 0.5) * v.Kd_I;
                    double z = 0;
                    if (owner == null || !owner.GetHeight(cx, cy, ref z)) {
                        nout++;
                        continue;
                    }
                    if (z > v.KZh) {
                        cv += (z - v.KZh) * a;          //切土
                    } else if (z < v.KZh) {
                        bv += (v.KZh - z) * a;          //盛土
                    }
                }
            }
            v.Cv = cv;
            v.Bv = bv;
            return nout;
        }

        //入力を写しに読む。誤りは null
        private Cvol GetInput() {
            // The input is read into a clone, so a parse error or Cancel leaves volSub unchanged.
            // The short-circuit || stops at the first bad field, which shows its own message.
            Cvol v = (volSub != null) ? volSub.Clone() : new Cvol();
            if (!JokenForm.GetD(Ksx, out v.Ksx, Text) || !JokenForm.GetD(Ksy, out v.Ksy, Text)) return null;
            if (!JokenForm.GetD(Kd_I, out v.Kd_I, Text) || !JokenForm.GetD(Kd_J, out v.Kd_J, Text)) return null;
            if (!JokenForm.GetI(B_i, out v.B_i, Text) || !JokenForm.GetI(B_j, out v.B_j, Text)) return null;
            if (!JokenForm.GetD(KZh, out v.KZh, Text)) return null;
            if (!JokenForm.GetI(keta_v, out v.keta_v, Text)) return null;
            return v;
        }

        private void Run(Cvol v) {
            // The finally block restores the cursor even if Calc throws.
            Cursor = Cursors.WaitCursor;
            try {
                int nout = Calc(v);
                ResultDisp(v, nout);
            } finally {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Calculate only shows results. volSub is not changed.
        /// </summary>
        private void CalcButton_Click(object sender, EventArgs e) {
            Cvol v = GetInput();
            if (v == null) return;
            Run(v);
        }

        //--- OK：条件と結果を返す---
        private void OKButton_Click(object sender, EventArgs e) {
            Cvol v = GetInput();
            if (v == null) return;
            Run(v);
            // volSub is replaced only after a successful parse and calculation. Setting
            // DialogResult then closes the dialog.
            volSub = v;
            DialogResult = DialogResult.OK;
        }

    }
}
