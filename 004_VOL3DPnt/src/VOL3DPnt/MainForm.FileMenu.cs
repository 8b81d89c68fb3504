using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace VOL3DPnt {
    public partial class MainForm : Form {
        //--- 未保存データの確認：続けてよければ true ---
        private bool SaveAsk(object sender, EventArgs e) {
            // Only data marked changed (vdtch 1) prompts. Reply 0 saves and goes on, 1 goes on
            // without saving, and any other reply returns false so the caller stops.
            if (env.vdtch == 1) {
                int j = MessageDisp("現在のデータは保存されていません。保存しますか？", "保存", 1);
                if (j == 0) {
                    SaveOwToolStripMenuItem_Click(sender, e);
                } else if (j != 1) {
                    return false;
                }
            }
            return true;
        }

        //--- 新規読込前のデータ消去（最近使ったファイルの読込と同じ）---
        private void DataClear() {
            // Timings from the previous data are blanked so none is shown against the new load.
            jkn.CSVinTime = ""; jkn.DXFinTime = ""; jkn.WkFinTime = ""; jkn.WkFoutTime = "";
            jkn.sPnTime = ""; jkn.sTrTime = ""; jkn.KSHTime = "";
            env.mouse_mode = 0;
            oPn.Clear(); sPn.Clear(); wPn.Clear(); oLn.Clear(); sLn.Clear(); sTr.Clear(); tLn.Clear(); jTr.Clear(); kPn.Clear();
            MenuDsp(1);
            // Paint the cleared view before the read blocks the UI thread.
            ClearDisp(); Refresh(); Application.DoEvents();
            // The stopwatch starts here and callers read it right after their read call, so the
            // stored time covers the file read.
            sw.Reset(); sw.Start();
            glControl1.Cursor = Cursors.WaitCursor;
        }

        //--- 読込後の表示 ---
        private void ReadEnd(bool ok, string fileName) {
            // On failure the title keeps only the fixed prefix, with no file name.
            Text = "造成計画計算６　造成3D任意点　" + (ok ? Path.GetFileNameWithoutExtension(fileName) : "");
            glControl1.Cursor = Cursors.Default;
            // N0 adds group separators, e.g. 12345 points and 8 lines show as 12,345点/8線.
            ZahyoTextBox.Text = oPn.Count.ToString("N0") + "点/" + oLn.Count.ToString("N0") + "線";
            Refresh(); Application.DoEvents();
            DjknInit(); ScreenDisp();
            MenuDsp(0);
        }

        /// <summary>
        /// FileName is blanked so the last choice is not preselected; returns null when the dialog
        /// is cancelled.
        /// </summary>
        private string OpenAsk(string filter, string path) {
            openFileDialog1.Filter = filter;
            openFileDialog1.InitialDirectory = path;
            openFileDialog1.FileName = "";
            return (openFileDialog1.ShowDialog() == DialogResult.OK) ? openFileDialog1.FileName : null;
        }

        private void NewDXFToolStripMenuItem_Click(object sender, EventArgs e) {
            if (!SaveAsk(sender, e)) return;
            string fn = OpenAsk("DXFファイル(*.dxf)|*.dxf|すべてのファイル(*.*)|*.*", env.dpath);
            if (fn == null) return;
            // Data is cleared only after a file is chosen, so cancelling the dialog keeps the
            // current data.
            DataClear();
            env.dpath = Path.GetDirectoryName(fn);
            env.dname = Path.GetFileName(fn);
            // vdtch and the recent list are left as they are; only a work file read updates them.
            bool ok = DXFRead(fn);
            jkn.DXFinTime = sw.ElapsedMilliseconds.ToString();
            ReadEnd(ok, fn);
        }

        private void NewCSVToolStripMenuItem_Click(object sender, EventArgs e) {
            if (!SaveAsk(sender, e)) return;
            string fn = OpenAsk("CSVファイル(*.csv)|*.csv|すべてのファイル(*.*)|*.*", env.cpath);
            if (fn == null) return;
            DataClear();
            env.cpath = Path.GetDirectoryName(fn);
            env.cname = Path.GetFileName(fn);
            bool ok = CSVRead(fn);
            jkn.CSVinTime = sw.ElapsedMilliseconds.ToString();
            ReadEnd(ok, fn);
        }

        private void OpenToolStripMenuItem_Click(object sender, EventArgs e) {
            if (!SaveAsk(sender, e)) return;
            string fn = OpenAsk("作業ファイル(*.vp4)|*.vp4|すべてのファイル(*.*)|*.*", env.fpath);
            if (fn == null) return;
            DataClear();
            env.fpath = Path.GetDirectoryName(fn);
            env.fname = Path.GetFileName(fn);
            bool ok = WkFRead(fn);
            jkn.WkFinTime = sw.ElapsedMilliseconds.ToString();
            // Only a successful read marks the data as saved and puts the file at the top of the
            // recent list.
            if (ok) {
                env.vdtch = 0;
                UpathAdd(fn);
            }
            ReadEnd(ok, fn);
        }

        private void SaveOwToolStripMenuItem_Click(object sender, EventArgs e) {
            // An empty name means no work file yet, so Save acts as Save As.
            if (env.fname == "") {
                SaveAsToolStripMenuItem_Click(sender, e);
                return;
            }
            WkFSave(Path.Combine(env.fpath, env.fname));
        }

        private void SaveAsToolStripMenuItem_Click(object sender, EventArgs e) {
            saveFileDialog1.Filter = "作業ファイル(*.vp4)|*.vp4";
            saveFileDialog1.InitialDirectory = env.fpath;
            saveFileDialog1.FileName = env.fname;
            if (saveFileDialog1.ShowDialog() != DialogResult.OK) return;
            // Folder and name are kept even if the write fails, so a later Save targets this file.
            env.fpath = Path.GetDirectoryName(saveFileDialog1.FileName);
            env.fname = Path.GetFileName(saveFileDialog1.FileName);
            WkFSave(saveFileDialog1.FileName);
        }

        private void WkFSave(string fileName) {
            // The timing, saved flag, recent list and title change only when the write succeeds.
            sw.Reset(); sw.Start();
            if (WkFWrite(fileName)) {
                jkn.WkFoutTime = sw.ElapsedMilliseconds.ToString();
                env.vdtch = 0;
                UpathAdd(fileName);
                Text = "造成計画計算６　造成3D任意点　" + Path.GetFileNameWithoutExtension(fileName);
            }
        }

        //--- 最近使ったファイル：先頭に入れ、重複なしで５件 ---
        public void UpathAdd(string path) {
            // An entry already in the list moves to the front and the ones before it shift down; a
            // new one pushes the last entry out. With a,b,c,d,e: adding c gives c,a,b,d,e and
            // adding f gives f,a,b,c,d. Matching is exact and case-sensitive.
            int k = Array.IndexOf(env.upath, path);
            if (k < 0) k = env.upath.Length - 1;
            for (; k > 0; k--) {
                env.upath[k] = env.upath[k - 1];
            }
            env.upath[0] = path;
            UpathDsp();
        }

        public void UpathDsp() {
            ToolStripMenuItem[] items = { Upath1ToolStripMenuItem, Upath2ToolStripMenuItem, Upath3ToolStripMenuItem, Upath4ToolStripMenuItem, Upath5ToolStripMenuItem };
            for (int k = 0; k < items.Length; k++) {
                items[k].Text = env.upath[k];
                // Null or empty slots are hidden.
                items[k].Visible = !string.IsNullOrEmpty(env.upath[k]);
            }
        }

        //--- 格子点のCSV保存 ---
        private void SaveCSVToolStripMenuItem_Click(object sender, EventArgs e) {
            if (kPn.Count == 0) {
                MessageDisp("格子点がありません", "格子点");
                return;
            }
            saveFileDialog1.Filter = "CSVファイル(*.csv)|*.csv";
            saveFileDialog1.InitialDirectory = env.cpath;
            saveFileDialog1.FileName = "";
            if (saveFileDialog1.ShowDialog() != DialogResult.OK) return;
            KPnWrite(saveFileDialog1.FileName);
        }

        public bool KPnWrite(string fileName) {
            try {
                // Overwrites the file. Each line is i,j,x,y,z with a trailing comma; only z is
                // rounded, to keta_k decimals, e.g. keta_k 2 writes 12.3456 as 12.35.
                using (StreamWriter w = new StreamWriter(fileName, false, Encoding.GetEncoding("Shift_JIS"))) {
                    for (int k = 0; k < kPn.Count; k++) {
                        w.WriteLine("{0},{1},{2},{3},{4},", kPn[k].i, kPn[k].j, kPn[k].x, kPn[k].y, kPn[k].z.ToString("F" + jkn.keta_k));
                    }
                }
            } catch (Exception e) {
                MessageDisp(e.Message);
                return false;
            }
            return true;
        }

        //--- CSV読込（番号,x,y,z,）---
        public bool CSVRead(string openFileName) {
            oPn.Clear();
            oLn.Clear();
            CancelButton.Visible = true;
            // Cleared so an earlier Cancel click does not stop this read.
            CancelSwitch = 0;
            ZahyoTextBox.Text = "準備中です";
            Refresh();
            Application.DoEvents();
            try {
                string[] lines = File.ReadAllLines(openFileName, Encoding.GetEncoding("Shift_JIS"));
                int i_iMax = lines.Length / 100 + 1;
                for (int i = 0; i < lines.Length; i++) {
                    if (i % i_iMax == i_iMax - 1) {
                        ZahyoTextBox.Text = (i / i_iMax).ToString() + " %";
                        Refresh();
                        // DoEvents lets a Cancel click set CancelSwitch; the flag is checked only
                        // at these steps.
                        Application.DoEvents();
                        if (CancelSwitch == 1) {
                            oPn.Clear();
                            ZahyoTextBox.Text = "中止しました";
                            CancelButton.Visible = false;
                            return false;
                        }
                    }
                    if (lines[i].Trim() == "") continue;
                    string[] cell = lines[i].Split(',');
                    // The first column is ignored and points are numbered by their order in oPn. A
                    // line with fewer than four fields or a bad number throws and ends the read
                    // with false.
                    oPn.Add(new Point(oPn.Count, Convert.ToDouble(cell[1]), Convert.ToDouble(cell[2]), Convert.ToDouble(cell[3])));
                }
            } catch (Exception e) {
                MessageDisp(e.Message);
                CancelButton.Visible = false;
                return false;
            }
            ZahyoTextBox.Text = "100 %";
            CancelButton.Visible = false;
            return PointRange();
        }
    }
}
