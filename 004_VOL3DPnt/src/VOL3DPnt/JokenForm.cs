/*
 * Conditions dialog. It shows jknSub's values in text boxes and check boxes. On OK it reads them
 * all into a clone, and it replaces jknSub only when every field parses. The static helpers Box,
 * GetD and GetI are shared with CalVolume. Box stores each field's label in the TextBox Tag, so
 * that a parse error can name the field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VOL3DPnt {
    //--- 条件設定：jknSub の写しを編集し、OK で返す ---
    public class JokenForm : Form {
        public Denv envSub;
        public Cjkn jknSub;

        private TextBox Uz1, Uz2, Gz1, Gz2;
        private CheckBox PDispSW, LDispSW, SDispSW, KDispSW;
        private CheckBox SlineSW, NearSW;
        private TextBox NearDist, SlineKB;
        private TextBox Ksx, Ksy, Knx, Kny, Kdx, Kdy, Krt, Ki, Kj, KZh, keta_k, GridType;
        private CheckBox DXFextSW, DXFentSW, DXFmmSW;
        private Button OKButton, CanButton;

        public JokenForm() {
            Text = "条件設定";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(800, 575);

            //高さ範囲
            GroupBox g1 = Group("高さ範囲", 10, 10, 380, 150);
            int y = 24;
            Uz1 = Box(g1, "Uz1", "有効高さ範囲　下限", ref y);
            Uz2 = Box(g1, "Uz2", "有効高さ範囲　上限", ref y);
            Gz1 = Box(g1, "Gz1", "グラデーション高さ範囲　下限", ref y);
            Gz2 = Box(g1, "Gz2", "グラデーション高さ範囲　上限", ref y);

            //表示
            GroupBox g2 = Group("表示", 10, 170, 380, 130);
            y = 22;
            PDispSW = Check(g2, "PDispSW", "点を表示する", ref y);
            LDispSW = Check(g2, "LDispSW", "線を表示する", ref y);
            SDispSW = Check(g2, "SDispSW", "座標を表示する", ref y);
            KDispSW = Check(g2, "KDispSW", "格子を表示する", ref y);

            //点の整理
            GroupBox g3 = Group("点の分析・整理", 10, 310, 380, 140);
            y = 22;
            SlineSW = Check(g3, "SlineSW", "指定線で三角形を切る", ref y);
            SlineKB = Box(g3, "SlineKB", "指定線の高優先複数点（1:する 0:しない）", ref y);
            NearSW = Check(g3, "NearSW", "近接点を間引く", ref y);
            NearDist = Box(g3, "NearDist", "近接点間引き幅", ref y);

            //DXF
            GroupBox g4 = Group("DXF取込", 10, 460, 380, 105);
            y = 20;
            DXFextSW = Check(g4, "DXFextSW", "図面範囲（EXTMIN/EXTMAX）内のみ取り込む", ref y);
            DXFentSW = Check(g4, "DXFentSW", "ENTITIES セクションから読む", ref y);
            DXFmmSW = Check(g4, "DXFmmSW", "mm 単位を m に変換する", ref y);

            //格子
            GroupBox g5 = Group("格子", 400, 10, 390, 490);
            y = 24;
            Ksx = Box(g5, "Ksx", "格子開始位置　X", ref y);
            Ksy = Box(g5, "Ksy", "格子開始位置　Y", ref y);
            Knx = Box(g5, "Knx", "格子分割数　X", ref y);
            Kny = Box(g5, "Kny", "格子分割数　Y", ref y);
            Kdx = Box(g5, "Kdx", "格子間隔　X", ref y);
            Kdy = Box(g5, "Kdy", "格子間隔　Y", ref y);
            Krt = Box(g5, "Krt", "格子回転角（度）", ref y);
            Ki = Box(g5, "Ki", "格子番号　i の開始", ref y);
            Kj = Box(g5, "Kj", "格子番号　j の開始", ref y);
            // This KZh box holds the grid numbering direction, 0, 1 or 2, which the hints below
            // explain.
            KZh = Box(g5, "KZh", "格子番号の方向（0, 1, 2）", ref y);
            Hint(g5, "0: i = Ki－行, j = Kj＋列", ref y);
            Hint(g5, "1: i = Ki＋行, j = Kj＋列", ref y);
            Hint(g5, "2: i = Ki＋列, j = Kj＋行", ref y);
            keta_k = Box(g5, "keta_k", "高さの算出桁数（小数）", ref y);
            GridType = Box(g5, "GridType", "格子形態", ref y);
            Hint(g5, "2: 三角形ごとに求める　1: 格子点ごとに求める", ref y);

            //ボタン
            OKButton = new Button { Name = "OKButton", Text = "OK", Location = new System.Drawing.Point(580, 530), Size = new Size(95, 30) };
            CanButton = new Button { Name = "CanButton", Text = "キャンセル", Location = new System.Drawing.Point(685, 530), Size = new Size(105, 30), DialogResult = DialogResult.Cancel };
            OKButton.Click += OKButton_Click;
            Controls.Add(OKButton);
            Controls.Add(CanButton);
            AcceptButton = OKButton;
            CancelButton = CanButton;

            Load += JokenForm_Load;
        }

        private GroupBox Group(string text, int x, int y, int w, int h) {
            GroupBox g = new GroupBox { Text = text, Location = new System.Drawing.Point(x, y), Size = new Size(w, h) };
            Controls.Add(g);
            return g;
        }

        //--- 項目名と入力欄（土量計算でも使う）---
        internal static TextBox Box(Control parent, string name, string label, ref int y, int x = 260, int width = 110) {
            Label l = new Label { Text = label, AutoSize = true, Location = new System.Drawing.Point(12, y + 4) };
            TextBox t = new TextBox { Name = name, Tag = label, Location = new System.Drawing.Point(x, y), Width = width, TextAlign = HorizontalAlignment.Right };
            parent.Controls.Add(l);
            parent.Controls.Add(t);
            y += 27;
            return t;
        }

        /// <summary>
        /// Check boxes take 24-pixel rows.
        /// </summary>
        private CheckBox Check(Control parent, string name, string label, ref int y) {
            CheckBox c = new CheckBox { Name = name, Text = label, AutoSize = true, Location = new System.Drawing.Point(14, y) };
            parent.Controls.Add(c);
            y += 24;
            return c;
        }

        /// <summary>
        /// Grey, indented note lines take 20-pixel rows.
        /// </summary>
        private void Hint(Control parent, string text, ref int y) {
            Label l = new Label { Text = text, AutoSize = true, ForeColor = SystemColors.GrayText, Location = new System.Drawing.Point(30, y) };
            parent.Controls.Add(l);
            y += 20;
        }

        //--- 表示 ---
        private void JokenForm_Load(object sender, EventArgs e) {
            // With no jknSub, every field stays empty or unchecked. OK then fails at the first
            // numeric field.
            if (jknSub == null) return;
            Cjkn j = jknSub;
            Uz1.Text = j.Uz1.ToString(); Uz2.Text = j.Uz2.ToString();
            Gz1.Text = j.Gz1.ToString(); Gz2.Text = j.Gz2.ToString();
            // Any nonzero switch value shows as checked. OK writes back only 1 or 0.
            PDispSW.Checked = j.PDispSW != 0; LDispSW.Checked = j.LDispSW != 0;
            SDispSW.Checked = j.SDispSW != 0; KDispSW.Checked = j.KDispSW != 0;
            SlineSW.Checked = j.SlineSW != 0; NearSW.Checked = j.NearSW != 0;
            SlineKB.Text = j.SlineKB.ToString(); NearDist.Text = j.NearDist.ToString();
            Ksx.Text = j.Ksx.ToString(); Ksy.Text = j.Ksy.ToString();
            Knx.Text = j.Knx.ToString(); Kny.Text = j.Kny.ToString();
            Kdx.Text = j.Kdx.ToString(); Kdy.Text = j.Kdy.ToString();
            Krt.Text = j.Krt.ToString();
            Ki.Text = j.Ki.ToString(); Kj.Text = j.Kj.ToString();
            KZh.Text = j.KZh.ToString(); keta_k.Text = j.keta_k.ToString();
            GridType.Text = j.GridType.ToString();
            DXFextSW.Checked = j.DXFextSW != 0; DXFentSW.Checked = j.DXFentSW != 0; DXFmmSW.Checked = j.DXFmmSW != 0;
        }

        //--- OK：全項目を写しに読み、誤りがあれば開いたまま ---
        private void OKButton_Click(object sender, EventArgs e) {
            // The values are read into a clone, so an early return leaves jknSub untouched. The
            // order of the checks decides which bad field is reported and focused first. Because
            // || short-circuits, only one message appears per click.
            Cjkn j = (jknSub != null) ? jknSub.Clone() : new Cjkn();
            if (!GetD(Uz1, out j.Uz1, Text) || !GetD(Uz2, out j.Uz2, Text)) return;
            if (!GetD(Gz1, out j.Gz1, Text) || !GetD(Gz2, out j.Gz2, Text)) return;
            j.PDispSW = PDispSW.Checked ? 1 : 0;
            j.LDispSW = LDispSW.Checked ? 1 : 0;
            j.SDispSW = SDispSW.Checked ? 1 : 0;
            j.KDispSW = KDispSW.Checked ? 1 : 0;
            j.SlineSW = SlineSW.Checked ? 1 : 0;
            j.NearSW = NearSW.Checked ? 1 : 0;
            if (!GetI(SlineKB, out j.SlineKB, Text)) return;
            if (!GetD(NearDist, out j.NearDist, Text)) return;
            if (!GetD(Ksx, out j.Ksx, Text) || !GetD(Ksy, out j.Ksy, Text)) return;
            if (!GetI(Knx, out j.Knx, Text) || !GetI(Kny, out j.Kny, Text)) return;
            if (!GetD(Kdx, out j.Kdx, Text) || !GetD(Kdy, out j.Kdy, Text)) return;
            if (!GetD(Krt, out j.Krt, Text)) return;
            if (!GetI(Ki, out j.Ki, Text) || !GetI(Kj, out j.Kj, Text)) return;
            if (!GetI(KZh, out j.KZh, Text)) return;
            if (!GetI(keta_k, out j.keta_k, Text)) return;
            if (!GetI(GridType, out j.GridType, Text)) return;
            j.DXFextSW = DXFextSW.Checked ? 1 : 0;
            j.DXFentSW = DXFentSW.Checked ? 1 : 0;
            j.DXFmmSW = DXFmmSW.Checked ? 1 : 0;
            // jknSub is swapped only after every field has parsed. Setting DialogResult then
            // closes the dialog.
            jknSub = j;
            DialogResult = DialogResult.OK;
        }

        //--- 数値の読込：読めなければ項目名を示し false（土量計算でも使う）---
        internal static bool GetD(TextBox t, out double v, string caption) {
            if (double.TryParse(t.Text.Trim(), out v)) return true;
            return Error(t, caption);
        }

        internal static bool GetI(TextBox t, out int v, string caption) {
            if (int.TryParse(t.Text.Trim(), out v)) return true;
            return Error(t, caption);
        }

        /// <summary>
        /// The message names the field by its Tag label and control Name, and uses the caller's
        /// form title as the caption. It always returns false, so callers can return its result
        /// directly.
        /// </summary>
        private static bool Error(TextBox t, string caption) {
            MessageBox.Show(t.Tag + "（" + t.Name + "）の値が正しくありません。", caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            t.Focus();
            t.SelectAll();
            return false;
        }
    }
}
