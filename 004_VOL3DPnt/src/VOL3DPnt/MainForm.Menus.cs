namespace VOL3DPnt
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Same save prompt as SaveAsk. Unlike DataClear, every stored folder and name is blanked
        /// too, so the work file folder and name come only from upath[0] and the CSV and DXF
        /// dialogs start with no folder.
        /// </summary>
        private void Upath1ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (env.vdtch == 1)
            {
                int j = MessageDisp("現在のデータは保存されていません。保存しますか？", "保存", 1);
                if (j == 0)
                {
                    SaveOwToolStripMenuItem_Click(sender, e);
                }
                else if (j != 1)
                {
                    return;
                }
            }
            jkn.CSVinTime = ""; jkn.DXFinTime = ""; jkn.WkFinTime = ""; jkn.WkFoutTime = "";
            jkn.sPnTime = ""; jkn.sTrTime = ""; jkn.KSHTime = "";
            env.dpath = ""; env.dname = ""; env.ipath = ""; env.iname = ""; env.fpath = ""; env.fname = ""; env.cpath = ""; env.cname = "";
            env.mouse_mode = 0;
            oPn.Clear(); sPn.Clear(); wPn.Clear(); oLn.Clear(); sLn.Clear(); sTr.Clear(); tLn.Clear(); jTr.Clear(); kPn.Clear();
            MenuDsp(1);
            ClearDisp(); Refresh(); System.Windows.Forms.Application.DoEvents();
            sw.Reset(); sw.Start();
            // The recent list order is not changed by this read.
            env.fpath = System.IO.Path.GetDirectoryName(env.upath[0]);
            env.fname = System.IO.Path.GetFileName(env.upath[0]);
            glControl1.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            if (WkFRead(env.upath[0]))
            {
                Text = "造成計画計算６　造成3D任意点　" + System.IO.Path.GetFileNameWithoutExtension(env.fname);
            }
            else
            {
                Text = "造成計画計算６　造成3D任意点　";
            }
            glControl1.Cursor = System.Windows.Forms.Cursors.Default;
            jkn.WkFinTime = sw.ElapsedMilliseconds.ToString();
            ZahyoTextBox.Text = oPn.Count.ToString("N0") + "点/" + oLn.Count.ToString("N0") + "線";
            Refresh(); System.Windows.Forms.Application.DoEvents();
            DjknInit(); ScreenDisp();
            MenuDsp(0);
        }

        /// <summary>
        /// As for the first entry, reading upath[1].
        /// </summary>
        private void Upath2ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (env.vdtch == 1)
            {
                int j = MessageDisp("現在のデータは保存されていません。保存しますか？", "保存", 1);
                if (j == 0)
                {
                    SaveOwToolStripMenuItem_Click(sender, e);
                }
                else if (j != 1)
                {
                    return;
                }
            }
            jkn.CSVinTime = ""; jkn.DXFinTime = ""; jkn.WkFinTime = ""; jkn.WkFoutTime = "";
            jkn.sPnTime = ""; jkn.sTrTime = ""; jkn.KSHTime = "";
            env.dpath = ""; env.dname = ""; env.ipath = ""; env.iname = ""; env.fpath = ""; env.fname = ""; env.cpath = ""; env.cname = "";
            env.mouse_mode = 0;
            oPn.Clear(); sPn.Clear(); wPn.Clear(); oLn.Clear(); sLn.Clear(); sTr.Clear(); tLn.Clear(); jTr.Clear(); kPn.Clear();
            MenuDsp(1);
            ClearDisp(); Refresh(); System.Windows.Forms.Application.DoEvents();
            sw.Reset(); sw.Start();
            env.fpath = System.IO.Path.GetDirectoryName(env.upath[1]);
            env.fname = System.IO.Path.GetFileName(env.upath[1]);
            glControl1.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            if (WkFRead(env.upath[1]))
            {
                Text = "造成計画計算６　造成3D任意点　" + System.IO.Path.GetFileNameWithoutExtension(env.fname);
            }
            else
            {
                Text = "造成計画計算６　造成3D任意点　";
            }
            glControl1.Cursor = System.Windows.Forms.Cursors.Default;
            jkn.WkFinTime = sw.ElapsedMilliseconds.ToString();
            ZahyoTextBox.Text = oPn.Count.ToString("N0") + "点/" + oLn.Count.ToString("N0") + "線";
            Refresh(); System.Windows.Forms.Application.DoEvents();
            DjknInit(); ScreenDisp();
            MenuDsp(0);
        }

        /// <summary>
        /// As for the first entry, reading upath[2].
        /// </summary>
        private void Upath3ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (env.vdtch == 1)
            {
                int j = MessageDisp("現在のデータは保存されていません。保存しますか？", "保存", 1);
                if (j == 0)
                {
                    SaveOwToolStripMenuItem_Click(sender, e);
                }
                else if (j != 1)
                {
                    return;
                }
            }
            jkn.CSVinTime = ""; jkn.DXFinTime = ""; jkn.WkFinTime = ""; jkn.WkFoutTime = "";
            jkn.sPnTime = ""; jkn.sTrTime = ""; jkn.KSHTime = "";
            env.dpath = ""; env.dname = ""; env.ipath = ""; env.iname = ""; env.fpath = ""; env.fname = ""; env.cpath = ""; env.cname = "";
            env.mouse_mode = 0;
            oPn.Clear(); sPn.Clear(); wPn.Clear(); oLn.Clear(); sLn.Clear(); sTr.Clear(); tLn.Clear(); jTr.Clear(); kPn.Clear();
            MenuDsp(1);
            ClearDisp(); Refresh(); System.Windows.Forms.Application.DoEvents();
            sw.Reset(); sw.Start();
            env.fpath = System.IO.Path.GetDirectoryName(env.upath[2]);
            env.fname = System.IO.Path.GetFileName(env.upath[2]);
            glControl1.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            if (WkFRead(env.upath[2]))
            {
                Text = "造成計画計算６　造成3D任意点　" + System.IO.Path.GetFileNameWithoutExtension(env.fname);
            }
            else
            {
                Text = "造成計画計算６　造成3D任意点　";
            }
            glControl1.Cursor = System.Windows.Forms.Cursors.Default;
            jkn.WkFinTime = sw.ElapsedMilliseconds.ToString();
            ZahyoTextBox.Text = oPn.Count.ToString("N0") + "点/" + oLn.Count.ToString("N0") + "線";
            Refresh(); System.Windows.Forms.Application.DoEvents();
            DjknInit(); ScreenDisp();
            MenuDsp(0);
        }

        /// <summary>
        /// As for the first entry, reading upath[3].
        /// </summary>
        private void Upath4ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (env.vdtch == 1)
            {
                int j = MessageDisp("現在のデータは保存されていません。保存しますか？", "保存", 1);
                if (j == 0)
                {
                    SaveOwToolStripMenuItem_Click(sender, e);
                }
                else if (j != 1)
                {
                    return;
                }
            }
            jkn.CSVinTime = ""; jkn.DXFinTime = ""; jkn.WkFinTime = ""; jkn.WkFoutTime = "";
            jkn.sPnTime = ""; jkn.sTrTime = ""; jkn.KSHTime = "";
            env.dpath = ""; env.dname = ""; env.ipath = ""; env.iname = ""; env.fpath = ""; env.fname = ""; env.cpath = ""; env.cname = "";
            env.mouse_mode = 0;
            oPn.Clear(); sPn.Clear(); wPn.Clear(); oLn.Clear(); sLn.Clear(); sTr.Clear(); tLn.Clear(); jTr.Clear(); kPn.Clear();
            MenuDsp(1);
            ClearDisp(); Refresh(); System.Windows.Forms.Application.DoEvents();
            sw.Reset(); sw.Start();
            env.fpath = System.IO.Path.GetDirectoryName(env.upath[3]);
            env.fname = System.IO.Path.GetFileName(env.upath[3]);
            glControl1.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            if (WkFRead(env.upath[3]))
            {
                Text = "造成計画計算６　造成3D任意点　" + System.IO.Path.GetFileNameWithoutExtension(env.fname);
            }
            else
            {
                Text = "造成計画計算６　造成3D任意点　";
            }
            glControl1.Cursor = System.Windows.Forms.Cursors.Default;
            jkn.WkFinTime = sw.ElapsedMilliseconds.ToString();
            ZahyoTextBox.Text = oPn.Count.ToString("N0") + "点/" + oLn.Count.ToString("N0") + "線";
            this.Refresh(); System.Windows.Forms.Application.DoEvents();
            DjknInit(); ScreenDisp();
            MenuDsp(0);
        }

        /// <summary>
        /// As for the first entry, reading upath[4].
        /// </summary>
        private void Upath5ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (env.vdtch == 1)
            {
                int j = MessageDisp("現在のデータは保存されていません。保存しますか？", "保存", 1);
                if (j == 0)
                {
                    SaveOwToolStripMenuItem_Click(sender, e);
                }
                else if (j != 1)
                {
                    return;
                }
            }
            jkn.CSVinTime = ""; jkn.DXFinTime = ""; jkn.WkFinTime = ""; jkn.WkFoutTime = "";
            jkn.sPnTime = ""; jkn.sTrTime = ""; jkn.KSHTime = "";
            env.dpath = ""; env.dname = ""; env.ipath = ""; env.iname = ""; env.fpath = ""; env.fname = ""; env.cpath = ""; env.cname = "";
            env.mouse_mode = 0;
            oPn.Clear(); sPn.Clear(); wPn.Clear(); oLn.Clear(); sLn.Clear(); sTr.Clear(); tLn.Clear(); jTr.Clear(); kPn.Clear();
            MenuDsp(1);
            ClearDisp(); Refresh(); System.Windows.Forms.Application.DoEvents();
            sw.Reset(); sw.Start();
            env.fpath = System.IO.Path.GetDirectoryName(env.upath[4]);
            env.fname = System.IO.Path.GetFileName(env.upath[4]);
            glControl1.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            if (WkFRead(env.upath[4]))
            {
                Text = "造成計画計算６　造成3D任意点　" + System.IO.Path.GetFileNameWithoutExtension(env.fname);
            }
            else
            {
                Text = "造成計画計算６　造成3D任意点　";
            }
            glControl1.Cursor = System.Windows.Forms.Cursors.Default;
            jkn.WkFinTime = sw.ElapsedMilliseconds.ToString();
            ZahyoTextBox.Text = oPn.Count.ToString("N0") + "点/" + oLn.Count.ToString("N0") + "線";
            Refresh(); System.Windows.Forms.Application.DoEvents();
            DjknInit(); ScreenDisp();
            MenuDsp(0);
        }

        private void EndToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Application.Exit raises FormClosing, so the save prompt and the settings write still
            // run.
            System.Windows.Forms.Application.Exit();
        }

        private void AllToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // In mode 300 the view is redrawn without leaving the mode or toggling the menus.
            if (env.mouse_mode == 300)
            {
                sw.Reset(); sw.Start();
                DjknInit();
                if (GradDisp)
                {
                    ScreenDispG();
                }
                else
                {
                    ScreenDisp();
                }
                sw.Stop();
                ZahyoTextBox.Text = sw.ElapsedMilliseconds.ToString() + " ms";
                return;
            }

            env.mouse_mode = 0;
            MenuDsp(1);
            sw.Reset(); sw.Start();
            DjknInit();
            if (GradDisp)
            {
                ScreenDispG();
            }
            else
            {
                ScreenDisp();
            }
            sw.Stop();
            ZahyoTextBox.Text = sw.ElapsedMilliseconds.ToString() + " ms";
            MenuDsp(0);
        }

        private void ZinToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Each tool handler follows one order: reset the mode to 0, MenuDsp(1), check the tool
            // button, then set the new mode last. MenuDsp(0) is not called here.
            env.mouse_mode = 0;
            MenuDsp(1);
            ZoomInButton.Checked = true;
            env.mouse_mode = 210;
        }

        private void ZoutOToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            MenuDsp(1);
            ZoomOutButton.Checked = true;
            env.mouse_mode = 220;
        }

        private void RinToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            MenuDsp(1);
            AreaBigButton.Checked = true;
            env.mouse_mode = 230;
        }

        private void RoutSToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            MenuDsp(1);
            AreaSmallButton.Checked = true;
            env.mouse_mode = 240;
        }

        private void MoveToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            MenuDsp(1);
            AreaMoveButton.Checked = true;
            glControl1.Cursor = pHand;
            env.mouse_mode = 250;
        }

        private void GradToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Reply 0 confirms. GradDisp is not changed here; only the chosen drawing routine
            // runs.
            env.mouse_mode = 0;
            if (!GradDisp)
            {
                if (MessageDisp("高さのグラデーション表示を行いますか？", "確認", 0) == 0)
                {
                    MenuDsp(1);
                    ScreenDispG();
                    MenuDsp(0);
                }
            }
            else
            {
                if (MessageDisp("高さのグラデーション表示を解除しますか？", "確認", 0) == 0)
                {
                    MenuDsp(1);
                    ScreenDisp();
                    MenuDsp(0);
                }
            }

        }



        private void SetToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MenuDsp(1);
            env.mouse_mode = 0;
            JokenForm k = new JokenForm();
            k.envSub = env;
            k.jknSub = jkn;
            k.ShowDialog();
            // env and jkn are taken back only on OK; the view is redrawn either way with the
            // current GradDisp.
            if (k.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                env = k.envSub; jkn = k.jknSub;
            }
            k.Dispose();
            this.Refresh(); System.Windows.Forms.Application.DoEvents();
            if (GradDisp)
            {
                ScreenDispG();
            }
            else
            {
                ScreenDisp();
            }
            MenuDsp(0);
        }

        private void PointToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            // On a failed check the menus are left as MenuDsp(1) sets them and nothing runs.
            if (!Protect.check_key(0))
            {
                MenuDsp(1);
                return;
            }
            // Only one worker may run at a time: all three share the progress bar, the Cancel
            // button, the stopwatch and the point lists.
            if (backgroundWorker1.IsBusy) { return; }
            if (backgroundWorker2.IsBusy) { return; }
            if (backgroundWorker3.IsBusy) { return; }

            // Reply 1 declines and restores the menus.
            if (MessageDisp("点の分析・整理を行いますか？", "確認", 0) == 1)
            {
                MenuDsp(0);
                return;
            }

            toolStripProgressBar1.Visible = true;
            toolStripProgressBar1.Value = 0;
            toolStripProgressBar1.Minimum = 0;
            toolStripProgressBar1.Maximum = 100;
            CancelButton.Visible = true;
            // Everything derived from the points is dropped; oPn and oLn are the inputs and stay.
            wPn.Clear(); sPn.Clear(); sLn.Clear();
            sTr.Clear(); tLn.Clear(); jTr.Clear(); kPn.Clear();
            MenuDsp(1);
            ZahyoTextBox.Text = "準備中です";
            // Draws the cleared state before the worker starts.
            ScreenDisp();

            sw.Reset(); sw.Start();
            glControl1.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            backgroundWorker2.RunWorkerAsync();
        }

        private void backgroundWorker2_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs off the UI thread; progress goes through ReportProgress and is shown by
            // ProgressChanged.
            env.mouse_mode = 0;
            System.ComponentModel.BackgroundWorker bgWorker = (System.ComponentModel.BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            // The plain point check is used when oLn is empty or SlineSW is 0.
            if (oLn.Count == 0 || jkn.SlineSW == 0)
            {
                PointCheck(bgWorker, e);
            }
            else
            {
                SLineCheck(bgWorker, e);
            }
            bgWorker.ReportProgress(100);
        }

        private void backgroundWorker2_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            toolStripProgressBar1.Value = e.ProgressPercentage;
            ZahyoTextBox.Text = toolStripProgressBar1.Value.ToString() + " %";
            this.Refresh();
        }

        private void backgroundWorker2_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The stopwatch stops before the one-second pause, so the stored time leaves it out;
            // the UI thread is blocked during the pause.
            sw.Stop();
            System.Threading.Thread.Sleep(1000);
            glControl1.Cursor = System.Windows.Forms.Cursors.Default;
            // On cancel or error the partial point results are dropped and the reason is shown.
            if (e.Cancelled || e.Error != null)
            {
                wPn.Clear(); sPn.Clear();
                ZahyoTextBox.Text = (e.Error != null) ? e.Error.Message : "キャンセルされました";
            }
            else
            {
                // Marked changed even when no point was kept.
                env.vdtch = 1;
                if (sPn.Count == 0)
                {
                    MessageDisp("有効な高さを持つ点が見つかりませんでした。");
                }
                else
                {
                    if (oLn.Count > 0)
                    {
                        ZahyoTextBox.Text = sPn.Count.ToString("N0") + "点/" + sLn.Count.ToString() + "線";
                    }
                    else
                    {
                        ZahyoTextBox.Text = sPn.Count.ToString("N0") + "点";
                    }
                }
                jkn.sPnTime = sw.ElapsedMilliseconds.ToString();
                // Triangles built from the previous points no longer match them and are cleared.
                sTr.Clear(); tLn.Clear(); jTr.Clear();
            }
            this.Refresh();
            System.Windows.Forms.Application.DoEvents();
            ScreenDisp();
            toolStripProgressBar1.Visible = false;
            CancelButton.Visible = false;
            MenuDsp(0);
        }

        private void DelPointToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            MenuDsp(1);
            // Triangle data is dropped on entering point deletion.
            sTr.Clear(); tLn.Clear(); jTr.Clear();
            DelPointButton.Checked = true;
            glControl1.Cursor = System.Windows.Forms.Cursors.Cross;
            env.mouse_mode = 110;
            ScreenDisp();
        }

        private void TriangleToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            if (backgroundWorker1.IsBusy) { return; }
            if (backgroundWorker2.IsBusy) { return; }
            if (backgroundWorker3.IsBusy) { return; }
            if (!Protect.check_key(0))
            {
                MenuDsp(1);
                return;
            }
            if (MessageDisp("三角形分割計算を行いますか？", "確認", 0) == 1)
            {
                MenuDsp(0);
                return;
            }

            toolStripProgressBar1.Visible = true;
            toolStripProgressBar1.Value = 0;
            toolStripProgressBar1.Minimum = 0;
            toolStripProgressBar1.Maximum = 100;
            CancelButton.Visible = true;
            sTr.Clear(); tLn.Clear(); jTr.Clear(); kPn.Clear();
            MenuDsp(1);
            ZahyoTextBox.Text = "準備中です";
            ScreenDisp();

            sw.Reset(); sw.Start();
            glControl1.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            backgroundWorker1.RunWorkerAsync();
        }

        private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker bgWorker = (System.ComponentModel.BackgroundWorker)sender;
            bgWorker.ReportProgress(0);

            // TriangleCreateS is used only when sLn has lines and SlineSW is not 0.
            if (sLn.Count == 0 || jkn.SlineSW == 0)
            {
                TriangleCreate(bgWorker, e);
            }
            else
            {
                TriangleCreateS(bgWorker, e);
            }
            bgWorker.ReportProgress(100);
        }

        private void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            toolStripProgressBar1.Value = e.ProgressPercentage;
            ZahyoTextBox.Text = toolStripProgressBar1.Value.ToString() + " %";
            this.Refresh();
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            glControl1.Cursor = System.Windows.Forms.Cursors.Default;

            sw.Stop();
            System.Threading.Thread.Sleep(1000);
            if (e.Cancelled || e.Error != null)
            {
                sTr.Clear(); tLn.Clear(); jTr.Clear();
                ZahyoTextBox.Text = (e.Error != null) ? e.Error.Message : "キャンセルされました";
            }
            else
            {
                env.vdtch = 1;
                // Removal runs before the count check, so a result left empty by the removal also
                // reports failure.
                HugeTriRemove();
                if (sTr.Count == 0)
                {
                    MessageDisp("三角形を発生できませんでした。");
                }
                else
                {
                    ZahyoTextBox.Text = sTr.Count.ToString() + " 三角発生";
                    jkn.sTrTime = sw.ElapsedMilliseconds.ToString();
                }
            }
            this.Refresh();
            System.Windows.Forms.Application.DoEvents();
            ScreenDisp();
            toolStripProgressBar1.Visible = false;
            CancelButton.Visible = false;
            MenuDsp(0);
        }

        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            // Cancel goes to the busy worker; the guards in the menu handlers keep at most one
            // busy. With no worker running, CancelSwitch is set for the loop in CSVRead.
            if (backgroundWorker1.IsBusy)
            {
                backgroundWorker1.CancelAsync();
                return;
            }
            if (backgroundWorker2.IsBusy)
            {
                backgroundWorker2.CancelAsync();
                return;
            }
            if (backgroundWorker3.IsBusy)
            {
                backgroundWorker3.CancelAsync();
                return;
            }
            CancelSwitch = 1;
            return;
        }

        private void DelLineToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            MenuDsp(1);
            DelLineButton.Checked = true;
            env.mouse_mode = 100;
            ScreenDisp();
        }

        private void KoushiToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            if (backgroundWorker1.IsBusy) { return; }
            if (backgroundWorker2.IsBusy) { return; }
            if (backgroundWorker3.IsBusy) { return; }
            if (!Protect.check_key(0))
            {
                MenuDsp(1);
                return;
            }
            if (MessageDisp("格子点の取り出しを行いますか？", "確認", 0) == 1)
            {
                MenuDsp(0);
                return;
            }

            toolStripProgressBar1.Visible = true;
            toolStripProgressBar1.Value = 0;
            toolStripProgressBar1.Minimum = 0;
            toolStripProgressBar1.Maximum = 100;
            CancelButton.Visible = true;
            kPn.Clear();
            MenuDsp(1);
            ZahyoTextBox.Text = "準備中です";
            ScreenDisp();

            sw.Reset(); sw.Start();
            glControl1.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            backgroundWorker3.RunWorkerAsync();
        }

        private void backgroundWorker3_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker bgWorker = (System.ComponentModel.BackgroundWorker)sender;
            // kPn starts empty for this run.
            kPn.Clear();
            CancelSwitch = 0;
            // the form is touched only on its own thread
            Invoke((System.Windows.Forms.MethodInvoker)delegate { CancelButton.Visible = true; Refresh(); });
            // The grid axes are rotated by Krt. With Krt 0, dspC is 1 and dspS is 0, so point (i,
            // j) lies at (Ksx + i*Kdx, Ksy + j*Kdy).
            double dspC = System.Math.Cos(jkn.Krt * PAI / 180d);
            double dspS = System.Math.Sin(jkn.Krt * PAI / 180d);
            double vz = 0d;
            // Progress step of about 1% of the grid; the +1 keeps it at least 1. E.g. 300 x 200 =
            // 60000 points give rc 601, reporting 0 at point 600, 1 at point 1201 and so on. Knx *
            // Kny is an int product.
            int ii = 0, jj = 0, km = 0, rc = (jkn.Knx * jkn.Kny / 100) + 1;
            bgWorker.ReportProgress(0);
            if (jkn.GridType != 2)
            {
                for (int j = 0; j < jkn.Kny; j++)
                {
                    for (int i = 0; i < jkn.Knx; i++)
                    {
                        // break leaves only the inner loop, but each later row breaks at its first
                        // check, so the rest of the grid is skipped; e.Cancel marks the run as
                        // cancelled.
                        if (bgWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }
                        km += 1;
                        if (km % rc == (rc - 1))
                        {
                            bgWorker.ReportProgress(km / rc);
                        }
                        double vx = jkn.Ksx + i * jkn.Kdx * dspC - j * jkn.Kdy * dspS;
                        double vy = jkn.Ksy + i * jkn.Kdx * dspS + j * jkn.Kdy * dspC;
                        // Only points with a height are kept, so kPn can hold fewer than Knx * Kny
                        // entries.
                        if (GetHeight(vx, vy, ref vz))
                        {
                            // KZh sets the numbering. With Ki 100, Kj 1, i 2 and j 3: KZh 0 gives
                            // (97, 3), KZh 1 gives (103, 3), any other value gives (102, 4).
                            if (jkn.KZh == 0)
                            {
                                ii = jkn.Ki - j;
                                jj = jkn.Kj + i;
                            }
                            else if (jkn.KZh == 1)
                            {
                                ii = jkn.Ki + j;
                                jj = jkn.Kj + i;
                            }
                            else
                            {
                                ii = jkn.Ki + i;
                                jj = jkn.Kj + j;
                            }
                            kPn.Add(new KPoint(ii, jj, vx, vy, vz));
                        }
                    }
                }
            }
            else
            {
                // GridType 2 hands the whole grid to GetHeight2; the rotation above is not used.
                GetHeight2(bgWorker, e);
            }
            bgWorker.ReportProgress(100);
        }

        private void backgroundWorker3_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            toolStripProgressBar1.Value = e.ProgressPercentage;
            ZahyoTextBox.Text = toolStripProgressBar1.Value.ToString() + " %";
            this.Refresh();
        }

        private void backgroundWorker3_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            glControl1.Cursor = System.Windows.Forms.Cursors.Default;

            sw.Stop();
            System.Threading.Thread.Sleep(1000);
            // On cancel or error the partial grid is dropped.
            if (e.Cancelled || e.Error != null)
            {
                kPn.Clear();
                ZahyoTextBox.Text = (e.Error != null) ? e.Error.Message : "キャンセルされました";
            }
            else
            {
                // Marked changed even when no grid point was found.
                env.vdtch = 1;
                if (kPn.Count == 0)
                {
                    MessageDisp("格子点が取得できませんでした", "格子点");
                }
                else
                {
                    ZahyoTextBox.Text = kPn.Count.ToString("N0") + " 点　取得";
                    jkn.KSHTime = sw.ElapsedMilliseconds.ToString();
                }
            }
            CancelButton.Visible = false;
            if (!e.Cancelled && e.Error == null)
            {
                jkn.KSHTime = sw.ElapsedMilliseconds.ToString();
                ZahyoTextBox.Text = kPn.Count.ToString("N0") + " 点　取得";
            }
            this.Refresh();
            System.Windows.Forms.Application.DoEvents();
            ScreenDisp();
            toolStripProgressBar1.Visible = false;
            CancelButton.Visible = false;
            MenuDsp(0);
        }

        private void ManualStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            // The manual is looked up in vpath and opened through its file association; any
            // failure only shows a message.
            string pdfPath = System.IO.Path.Combine(env.vpath, "操作説明－点群オプション.pdf");
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            try
            {
                p.StartInfo.FileName = pdfPath;
                p.StartInfo.Verb = "Open";
                p.Start();
            }
            catch
            {
                MessageDisp("PDFファイルを開けません。", "PDF", 2);
            }
        }

        private void VersionStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            MenuDsp(1);
            AboutForm f = new AboutForm
            {
                AppVersion = Protect.dalveren.AppVersion,
                SerialNum = Protect.dalveren.SerialNum
            };
            f.ShowDialog();
            f.Dispose();
            MenuDsp(0);
        }
        
        private void EnvToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            env.mouse_mode = 0;
            MenuDsp(1);
            EnvForm f = new EnvForm
            {
                envSub = env, jknSub = jkn,
                oPnCount = oPn.Count, sPnCount = sPn.Count, oLnCount = oLn.Count, sLnCount = sLn.Count,
                tLnCount = tLn.Count, sTrCount = sTr.Count, jTrCount = jTr.Count, kPnCount = kPn.Count
            };
            f.ShowDialog();
            // nPoint selects the action: 3 or more clears the data and calls PointCreate with it,
            // -1 writes oPn, -2 writes sPn, and any other value does nothing.
            int j = f.nPoint;
            f.Dispose();
            if (j>= 3)
            {
                // All timings, folders and names are blanked, as for a new data set.
                jkn.CSVinTime = ""; jkn.DXFinTime = ""; jkn.WkFinTime = ""; jkn.WkFoutTime = "";
                jkn.sPnTime = ""; jkn.sTrTime = ""; jkn.KSHTime = "";
                env.dpath = ""; env.dname = ""; env.ipath = ""; env.iname = ""; env.fpath = ""; env.fname = ""; env.cpath = ""; env.cname = "";
                oPn.Clear(); sPn.Clear(); wPn.Clear(); oLn.Clear(); sLn.Clear(); sTr.Clear(); tLn.Clear(); jTr.Clear();
                ClearDisp();
                this.Refresh(); System.Windows.Forms.Application.DoEvents();
                PointCreate(j);
                Text = "造成計画計算６　造成3D任意点　";
                ZahyoTextBox.Text = oPn.Count.ToString("N0") + " 点　発生";
                this.Refresh(); System.Windows.Forms.Application.DoEvents();
                DjknInit(); ScreenDisp();
            }
            else if (j == -1)
            {
                try
                {
                    System.Text.Encoding sjisEnc = System.Text.Encoding.GetEncoding("Shift_JIS");
                    // This sw is the writer and hides the stopwatch field within the block. The
                    // relative name resolves against the current working folder, and the file is
                    // overwritten.
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter("3DPoint.csv", false, sjisEnc))
                    {
                        int cnt = 0;
                        for (int i = 0; i < oPn.Count; i++)
                        {
                            // Points with n below 0 are skipped and the rest are renumbered from
                            // 0, so the written number can differ from n.
                            if (oPn[i].n >= 0)
                            {
                                sw.WriteLine("{0},{1},{2},{3},", cnt, oPn[i].x, oPn[i].y, oPn[i].z);
                                cnt++;
                            }
                        }
                        sw.Close();
                    }
                }
                catch (System.Exception e1)
                {
                    MessageDisp(e1.Message);
                }
            }
            else if (j == -2)
            {
                try
                {
                    System.Text.Encoding sjisEnc = System.Text.Encoding.GetEncoding("Shift_JIS");
                    // Same as above, for sPn.
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter("3DPoint.csv", false, sjisEnc))
                    {
                        int cnt = 0;
                        for (int i = 0; i < sPn.Count; i++)
                        {
                            if (sPn[i].n >= 0)
                            {
                                sw.WriteLine("{0},{1},{2},{3},", cnt, sPn[i].x, sPn[i].y, sPn[i].z);
                                cnt++;
                            }
                        }
                        sw.Close();
                    }
                }
                catch (System.Exception e1)
                {
                    MessageDisp(e1.Message);
                }
            }
            MenuDsp(0);
        }

        private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Same save prompt; any reply other than 0 or 1 cancels closing.
            if (env.vdtch == 1)
            {
                int j = MessageDisp("現在のデータは保存されていません。保存しますか？", "保存", 1);
                if (j == 0)
                {
                    SaveOwToolStripMenuItem_Click(sender, e);
                }
                else if (j != 1)
                {
                    e.Cancel = true;
                    return;
                }
            }

            System.IO.StreamWriter sw;
            // Settings are written only when closing goes ahead: env and vol are put into envSub,
            // then serialized as XML over the file in vpath.
            string env_path = System.IO.Path.Combine(env.vpath, "VOL3DPnt.env");
            sw = new System.IO.StreamWriter(env_path);
            envSub.DenvSub = env;
            envSub.CvolSub = vol;
            System.Xml.Serialization.XmlSerializer Serializer = new
                System.Xml.Serialization.XmlSerializer(typeof(DCenv));
            Serializer.Serialize(sw, envSub);
            sw.Close();

            // Runs after the settings file is written.
            Protect.check_end();
        }

        private void CalVolToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MenuDsp(1);
            env.mouse_mode = 0;
            // vol is taken back only on OK; env is passed in but not taken back.
            CalVolume f = new CalVolume(this)
            {
                envSub = env,
                volSub = vol
            };
            f.ShowDialog();
            if (f.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                vol = f.volSub;
            }
            f.Dispose();
            this.Refresh();
            System.Windows.Forms.Application.DoEvents();
            MenuDsp(0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
