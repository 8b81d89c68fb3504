using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace VOL3DPnt {
    public partial class MainForm : Form {
        public Cjkn jkn = new Cjkn();
        public Denv env = new Denv();
        public Cvol vol = new Cvol();
        public DCenv envSub = new DCenv();

        public List<Point> oPn = new List<Point>();     //元の点
        public List<Point> sPn = new List<Point>();     //整理後の点
        public List<Point> wPn = new List<Point>();     //作業点
        public List<KPoint> kPn = new List<KPoint>();   //格子点
        public List<SLine> oLn = new List<SLine>();     //元の線
        public List<SLine> sLn = new List<SLine>();     //整理後の線（指定線）
        public List<SLine> wLn = new List<SLine>();     //作業線
        public List<TLine> tLn = new List<TLine>();     //三角形の辺
        public List<STri> sTr = new List<STri>();       //三角形
        public List<JTri> jTr = new List<JTri>();       //三角形の重心X索引
        public List<int> wPnwk = new List<int>();
        public Point[,] hugePnt = new Point[devX + 1, devY + 1];
        public int[,] hugeNum = new int[devX + 1, devY + 1];

        //３Ｄ表示パーツ：0 元点 1 整理点 2 元線 3 指定線 4 三角辺 5 グラデーション 6 格子線 7 格子点
        public int[] VBOs = { -1, -1, -1, -1, -1, -1, -1, -1 };
        public int[] VAOs = { -1, -1, -1, -1, -1, -1, -1, -1 };
        public int[] EBOs = { -1, -1, -1, -1, -1, -1, -1, -1 };
        public int[] ElementCount = new int[8];
        public bool[] ViewKinds = new bool[8];
        public int VBOGradationColor = -1;
        public int VBOXYZ = -1;
        public int VAOXYZ = -1;
        public int VBOXYZColor = -1;
        public int VBOBB = -1;
        public int VAOBB = -1;
        public int EBOBB = -1;
        public bool BBDisp = true;
        public float phi;
        public float[] vLine;
        public Stopwatch sw = new Stopwatch();
        public int CancelSwitch;

        public MainForm() {
            InitializeComponent();
            JknInit();
            EnvInit();
            VolInit();
            string env_path = Path.Combine(env.vpath, "VOL3DPnt.env");
            if (File.Exists(env_path)) {
                try {
                    using (StreamReader sr = new StreamReader(env_path)) {
                        envSub = (DCenv)new System.Xml.Serialization.XmlSerializer(typeof(DCenv)).Deserialize(sr);
                    }
                    env = envSub.DenvSub;
                    vol = envSub.CvolSub;
                    env.vdtch = 0;
                    env.mouse_mode = 0;
                } catch (Exception e) {
                    MessageDisp(e.Message);
                }
            }
            UpathDsp();
            pHand = Cursors.Hand;
            gHand = Cursors.SizeAll;
            magnify = Cursors.Cross;
            DjknInit();
        }

        private ToolStripMenuItem MenuItem(ref ToolStripMenuItem item, string text, EventHandler click) {
            item = new ToolStripMenuItem(text);
            if (click != null) item.Click += click;
            return item;
        }

        private ToolStripButton ToolButton(ref ToolStripButton button, string text, EventHandler click) {
            button = new ToolStripButton(text);
            button.DisplayStyle = ToolStripItemDisplayStyle.Text;
            button.Click += click;
            return button;
        }

        private void InitializeComponent() {
            components = new Container();
            menuStrip1 = new MenuStrip();
            toolStrip1 = new ToolStrip();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripSeparator3 = new ToolStripSeparator();
            toolStripSeparator4 = new ToolStripSeparator();
            toolStripSeparator5 = new ToolStripSeparator();
            toolStripSeparator6 = new ToolStripSeparator();
            toolStripSeparator7 = new ToolStripSeparator();
            toolStripSeparator8 = new ToolStripSeparator();
            toolStripSeparator9 = new ToolStripSeparator();
            SuspendLayout();

            //ファイル
            MenuItem(ref FileToolStripMenuItem, "ファイル(&F)", null).DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem(ref NewDXFToolStripMenuItem, "新規（DXF読込）", NewDXFToolStripMenuItem_Click),
                MenuItem(ref NewCSVToolStripMenuItem, "新規（CSV読込）", NewCSVToolStripMenuItem_Click),
                MenuItem(ref OpenToolStripMenuItem, "開く", OpenToolStripMenuItem_Click),
                toolStripSeparator3,
                MenuItem(ref SaveOwToolStripMenuItem, "上書き保存", SaveOwToolStripMenuItem_Click),
                MenuItem(ref SaveAsToolStripMenuItem, "名前を付けて保存", SaveAsToolStripMenuItem_Click),
                MenuItem(ref SaveCSVToolStripMenuItem, "格子点CSV保存", SaveCSVToolStripMenuItem_Click),
                toolStripSeparator1,
                MenuItem(ref Upath1ToolStripMenuItem, "dummy1", Upath1ToolStripMenuItem_Click),
                MenuItem(ref Upath2ToolStripMenuItem, "dummy2", Upath2ToolStripMenuItem_Click),
                MenuItem(ref Upath3ToolStripMenuItem, "dummy3", Upath3ToolStripMenuItem_Click),
                MenuItem(ref Upath4ToolStripMenuItem, "dummy4", Upath4ToolStripMenuItem_Click),
                MenuItem(ref Upath5ToolStripMenuItem, "dummy5", Upath5ToolStripMenuItem_Click),
                toolStripSeparator2,
                MenuItem(ref EndToolStripMenuItem, "終了", EndToolStripMenuItem_Click)});
            //表示
            MenuItem(ref DispToolStripMenuItem, "表示(&V)", null).DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem(ref AllToolStripMenuItem, "全体表示", AllToolStripMenuItem_Click),
                MenuItem(ref ZinToolStripMenuItem, "拡大", ZinToolStripMenuItem_Click),
                MenuItem(ref ZoutOToolStripMenuItem, "縮小", ZoutOToolStripMenuItem_Click),
                MenuItem(ref RinToolStripMenuItem, "範囲拡大", RinToolStripMenuItem_Click),
                MenuItem(ref RoutSToolStripMenuItem, "範囲縮小", RoutSToolStripMenuItem_Click),
                MenuItem(ref MoveToolStripMenuItem, "移動", MoveToolStripMenuItem_Click),
                MenuItem(ref GradToolStripMenuItem, "グラデーション表示", GradToolStripMenuItem_Click),
                MenuItem(ref DChgToolStripMenuItem, "平面／３Ｄ切替", DChgToolStripMenuItem_Click),
                MenuItem(ref BoundToolStripMenuItem, "外枠表示", BoundToolStripMenuItem_Click)});
            //編集
            MenuItem(ref EditToolStripMenuItem, "編集(&E)", null).DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem(ref SetToolStripMenuItem, "条件設定", SetToolStripMenuItem_Click),
                MenuItem(ref EnvToolStripMenuItem, "情報・テスト点", EnvToolStripMenuItem_Click),
                toolStripSeparator7,
                MenuItem(ref PointToolStripMenuItem, "点の分析・整理", PointToolStripMenuItem_Click),
                MenuItem(ref TriangleToolStripMenuItem, "三角形分割", TriangleToolStripMenuItem_Click),
                MenuItem(ref KoushiToolStripMenuItem, "格子点取り出し", KoushiToolStripMenuItem_Click),
                toolStripSeparator8,
                MenuItem(ref DelPointToolStripMenuItem, "点の削除", DelPointToolStripMenuItem_Click),
                MenuItem(ref DelLineToolStripMenuItem, "指定線の削除", DelLineToolStripMenuItem_Click),
                toolStripSeparator9,
                MenuItem(ref CalVolToolStripMenuItem, "土量計算", CalVolToolStripMenuItem_Click)});
            //ヘルプ
            MenuItem(ref HelpToolStripMenuItem, "ヘルプ(&H)", null).DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem(ref ManualStripMenuItem, "操作説明", ManualStripMenuItem_Click),
                MenuItem(ref VersionStripMenuItem, "バージョン情報", VersionStripMenuItem_Click)});
            menuStrip1.Items.AddRange(new ToolStripItem[] { FileToolStripMenuItem, DispToolStripMenuItem, EditToolStripMenuItem, HelpToolStripMenuItem });

            //ツールボタン（絵が無いので文字を表示）
            toolStripProgressBar1 = new ToolStripProgressBar();
            toolStripProgressBar1.Visible = false;
            ZahyoTextBox = new ToolStripTextBox();
            ZahyoTextBox.AutoSize = false;
            ZahyoTextBox.Size = new Size(300, 25);
            toolStrip1.Items.AddRange(new ToolStripItem[] {
                ToolButton(ref DXFReadButton, "DXF", NewDXFToolStripMenuItem_Click),
                ToolButton(ref CSVReadButton, "CSV", NewCSVToolStripMenuItem_Click),
                ToolButton(ref FileOpenButton, "開く", OpenToolStripMenuItem_Click),
                ToolButton(ref FileSaveButton, "保存", SaveOwToolStripMenuItem_Click),
                ToolButton(ref CSVSaveButton, "格子CSV", SaveCSVToolStripMenuItem_Click),
                toolStripSeparator4,
                ToolButton(ref DispAllButton, "全体", AllToolStripMenuItem_Click),
                ToolButton(ref ZoomInButton, "拡大", ZinToolStripMenuItem_Click),
                ToolButton(ref ZoomOutButton, "縮小", ZoutOToolStripMenuItem_Click),
                ToolButton(ref AreaBigButton, "範囲拡大", RinToolStripMenuItem_Click),
                ToolButton(ref AreaSmallButton, "範囲縮小", RoutSToolStripMenuItem_Click),
                ToolButton(ref AreaMoveButton, "移動", MoveToolStripMenuItem_Click),
                ToolButton(ref GradtoolButton, "グラデ", GradToolStripMenuItem_Click),
                ToolButton(ref Change2D3DButton, "2D/3D", DChgToolStripMenuItem_Click),
                ToolButton(ref BoundingBoxButton, "外枠", BoundToolStripMenuItem_Click),
                toolStripSeparator5,
                ToolButton(ref SetToolButton, "条件", SetToolStripMenuItem_Click),
                ToolButton(ref PointToolButton, "点分析", PointToolStripMenuItem_Click),
                ToolButton(ref TriangleToolButton, "三角", TriangleToolStripMenuItem_Click),
                ToolButton(ref KoushiToolButton, "格子点", KoushiToolStripMenuItem_Click),
                toolStripSeparator6,
                ToolButton(ref DelPointButton, "点削除", DelPointToolStripMenuItem_Click),
                ToolButton(ref DelLineButton, "線削除", DelLineToolStripMenuItem_Click),
                ToolButton(ref MVolClasButton, "土量", CalVolToolStripMenuItem_Click)});
            //座標・進み具合は下の帯に置く
            StatusStrip statusStrip1 = new StatusStrip();
            statusStrip1.Items.AddRange(new ToolStripItem[] {
                ZahyoTextBox,
                toolStripProgressBar1,
                ToolButton(ref CancelButton, "中止", CancelButton_Click)});
            CancelButton.Visible = false;

            //３Ｄ表示
            glControl1 = new OpenTK.GLControl();
            glControl1.Dock = DockStyle.Fill;
            glControl1.BackColor = Color.Black;
            glControl1.Load += glControl1_Load;
            glControl1.Paint += glControl1_Paint;
            glControl1.Resize += glControl1_Resize;
            glControl1.MouseDown += glControl1_MouseDown;
            glControl1.MouseMove += glControl1_MouseMove;
            glControl1.MouseUp += glControl1_MouseUp;
            panel1 = new Panel();
            panel1.Dock = DockStyle.Fill;
            panel1.Controls.Add(glControl1);

            backgroundWorker1 = NewWorker(backgroundWorker1_DoWork, backgroundWorker1_ProgressChanged, backgroundWorker1_RunWorkerCompleted);
            backgroundWorker2 = NewWorker(backgroundWorker2_DoWork, backgroundWorker2_ProgressChanged, backgroundWorker2_RunWorkerCompleted);
            backgroundWorker3 = NewWorker(backgroundWorker3_DoWork, backgroundWorker3_ProgressChanged, backgroundWorker3_RunWorkerCompleted);
            openFileDialog1 = new OpenFileDialog();
            saveFileDialog1 = new SaveFileDialog();

            ClientSize = new Size(1200, 720);
            Controls.Add(panel1);
            Controls.Add(statusStrip1);
            Controls.Add(toolStrip1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Text = "造成計画計算６　造成3D任意点　";
            FormClosing += MainForm_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        private BackgroundWorker NewWorker(DoWorkEventHandler work, ProgressChangedEventHandler progress, RunWorkerCompletedEventHandler completed) {
            BackgroundWorker w = new BackgroundWorker();
            w.WorkerReportsProgress = true;
            w.WorkerSupportsCancellation = true;
            w.DoWork += work;
            w.ProgressChanged += progress;
            w.RunWorkerCompleted += completed;
            return w;
        }
    }
}
