/*
 * Information dialog. It lists the element counts, timings and file names that the caller places
 * in the public fields. It then reports the user's choice through nPoint: a test-point count of at
 * least 3, −1 or −2 for the two CSV exports, or 0. Choices other than closing end with
 * DialogResult.OK. Closing ends with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VOL3DPnt {
    //--- 情報・テスト点：件数と時間を見せ、選んだ処理を nPoint で返す ---
    //nPoint：3以上 テスト点の数、-1 元の点をCSV出力、-2 整理後の点をCSV出力、0 何もしない
    public class EnvForm : Form {
        public Denv envSub;
        public Cjkn jknSub;
        /// <summary>
        /// Only displayed. The caller must set these before ShowDialog.
        /// </summary>
        public int oPnCount, sPnCount, oLnCount, sLnCount, tLnCount, sTrCount, jTrCount, kPnCount;
        /// <summary>
        /// The chosen action, read by the caller after the dialog closes.
        /// </summary>
        public int nPoint;

        private ListView InfoList;
        private TextBox PointNum;
        private Button CreateButton, OrgCsvButton, SortCsvButton, CloseButton;

        public EnvForm() {
            Text = "情報・テスト点";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(620, 560);

            //情報一覧（読むだけ）
            InfoList = new ListView {
                Name = "InfoList", View = View.Details, FullRowSelect = true, GridLines = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable, MultiSelect = false,
                Location = new System.Drawing.Point(10, 10), Size = new Size(600, 390)
            };
            InfoList.Columns.Add("項目", 300);
            InfoList.Columns.Add("値", 280);
            Controls.Add(InfoList);

            //テスト点
            GroupBox g = new GroupBox { Text = "テスト点・点のCSV出力（3DPoint.csv）", Location = new System.Drawing.Point(10, 410), Size = new Size(600, 100) };
            Label l = new Label { Text = "発生させる点の数（3以上）", AutoSize = true, Location = new System.Drawing.Point(12, 29) };
            PointNum = new TextBox { Name = "PointNum", Text = "100", Location = new System.Drawing.Point(200, 25), Width = 100, TextAlign = HorizontalAlignment.Right };
            CreateButton = new Button { Name = "CreateButton", Text = "テスト点発生", Location = new System.Drawing.Point(320, 22), Size = new Size(140, 28) };
            OrgCsvButton = new Button { Name = "OrgCsvButton", Text = "元の点をCSV出力", Location = new System.Drawing.Point(12, 60), Size = new Size(180, 28) };
            SortCsvButton = new Button { Name = "SortCsvButton", Text = "整理後の点をCSV出力", Location = new System.Drawing.Point(200, 60), Size = new Size(200, 28) };
            CreateButton.Click += CreateButton_Click;
            // The export buttons skip the count check and return their negative codes straight
            // away.
            OrgCsvButton.Click += (s, e) => Choose(-1);
            SortCsvButton.Click += (s, e) => Choose(-2);
            g.Controls.Add(l);
            g.Controls.Add(PointNum);
            g.Controls.Add(CreateButton);
            g.Controls.Add(OrgCsvButton);
            g.Controls.Add(SortCsvButton);
            Controls.Add(g);

            CloseButton = new Button { Name = "CloseButton", Text = "閉じる", Location = new System.Drawing.Point(510, 520), Size = new Size(100, 30), DialogResult = DialogResult.Cancel };
            // Closing sets nPoint to 0. The button's DialogResult.Cancel then closes the form.
            CloseButton.Click += (s, e) => nPoint = 0;
            Controls.Add(CloseButton);
            // Enter goes to CreateButton, so Enter also runs the at-least-3 check.
            AcceptButton = CreateButton;
            CancelButton = CloseButton;

            Load += EnvForm_Load;
        }

        private void Add(string item, string value) {
            InfoList.Items.Add(new ListViewItem(new string[] { item, value }));
        }

        /// <summary>
        /// Turns an empty or null time into an empty cell. For example, "120" becomes "120 ms".
        /// </summary>
        private static string Ms(string t) {
            return string.IsNullOrEmpty(t) ? "" : t + " ms";
        }

        /// <summary>
        /// A missing name gives "". A name without a path stands alone. Otherwise Path.Combine
        /// joins the two.
        /// </summary>
        private static string Fn(string path, string name) {
            if (string.IsNullOrEmpty(name)) return "";
            return string.IsNullOrEmpty(path) ? name : System.IO.Path.Combine(path, name);
        }

        //--- 表示 ---
        private void EnvForm_Load(object sender, EventArgs e) {
            // nPoint is reset on each load, so a value from an earlier showing cannot leak into
            // this one.
            nPoint = 0;
            // BeginUpdate and EndUpdate batch the row additions into one redraw.
            InfoList.BeginUpdate();
            Add("元の点の数（oPn）", oPnCount.ToString("N0"));
            Add("整理後の点の数（sPn）", sPnCount.ToString("N0"));
            Add("元の線の数（oLn）", oLnCount.ToString("N0"));
            Add("整理後の線・指定線の数（sLn）", sLnCount.ToString("N0"));
            Add("三角形の辺の数（tLn）", tLnCount.ToString("N0"));
            Add("三角形の数（sTr）", sTrCount.ToString("N0"));
            Add("三角形の重心索引の数（jTr）", jTrCount.ToString("N0"));
            Add("格子点の数（kPn）", kPnCount.ToString("N0"));
            // The timing and file rows appear only when their source objects were supplied.
            if (jknSub != null) {
                Add("CSV取込時間", Ms(jknSub.CSVinTime));
                Add("DXF取込時間", Ms(jknSub.DXFinTime));
                Add("作業ファイル読込時間", Ms(jknSub.WkFinTime));
                Add("作業ファイル保存時間", Ms(jknSub.WkFoutTime));
                Add("点の分析・整理時間", Ms(jknSub.sPnTime));
                Add("三角形分割時間", Ms(jknSub.sTrTime));
                Add("格子点取り出し時間", Ms(jknSub.KSHTime));
            }
            if (envSub != null) {
                Add("DXFファイル", Fn(envSub.dpath, envSub.dname));
                Add("CSVファイル", Fn(envSub.cpath, envSub.cname));
                Add("作業ファイル", Fn(envSub.fpath, envSub.fname));
                Add("プログラムのフォルダ", envSub.vpath ?? "");
            }
            InfoList.EndUpdate();
        }

        //--- テスト点の数：3以上でなければ開いたまま ---
        private void CreateButton_Click(object sender, EventArgs e) {
            int n;
            // The text is trimmed before parsing. A non-number, or a value under 3, warns and
            // refocuses the box with the text selected. The dialog stays open.
            if (!int.TryParse(PointNum.Text.Trim(), out n) || n < 3) {
                MessageBox.Show("発生させる点の数は 3 以上の整数を入れてください。", "情報・テスト点", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                PointNum.Focus();
                PointNum.SelectAll();
                return;
            }
            Choose(n);
        }

        /// <summary>
        /// The single exit for every non-close choice. Setting DialogResult closes the modal
        /// dialog.
        /// </summary>
        private void Choose(int n) {
            nPoint = n;
            DialogResult = DialogResult.OK;
        }
    }
}
