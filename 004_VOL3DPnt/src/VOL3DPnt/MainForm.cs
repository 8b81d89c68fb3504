/*
 * Builds and manages the OpenGL side of a 3D viewer for measured points, line segments and
 * triangles, drawn in an OpenTK GLControl. Each display click handler turns a point list into
 * float xyz triples offset by the jkn minimum corner. It uploads them, plus colours or index
 * lists, into newly generated buffers and vertex arrays, then loads a shader. Next it fits scale
 * and a fresh Camera to the XY extent, sets viewFlag and mode, and calls Refresh so the control
 * repaints. DChgToolStripMenuItem_Click switches the existing camera between that default view and
 * a fixed spherical viewpoint, so a display handler must have created _camera first. Init_3DView
 * and Init_ViewKinds reset the shared GL handles and flags, and every GL call here needs the
 * control's context to be current.
 */
using LearnOpenTK.Common;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Compression;
using System.Windows.Forms;

namespace VOL3DPnt {
    public partial class MainForm : Form {
        /// <summary>
        /// Flattened x,y,z triples, three floats per point, each shifted by jkn.Px1/Py1/Pz1.
        /// button1_Click sets it back to null after uploading; the other display handlers keep it.
        /// </summary>
        public float[] vertices;
        public float[] colors;
        public float[] colors2;
        /// <summary>
        /// Vertex indices into vertices: pairs for line segments in button3_Click, triples for
        /// triangles in button4_Click.
        /// </summary>
        public uint[] indices;
        public uint[] indices2;
        /// <summary>
        /// Handle from GL.GenVertexArray. Every display handler overwrites it with a new handle.
        /// </summary>
        public int VertexArrayObject;
        public int VertexArrayObject2;
        public Shader _shaderPoint;
        public Shader _shaderSLine;
        public Shader _shaderTLine;
        public Shader _shaderGradation;
        public Shader _shaderGrid;
        public Shader _shaderGridPoint;
        public Shader _shader;
        public Shader _shader2;
        public Shader _shader3;
        /// <summary>
        /// Set true by every display handler and false by Init_3DView.
        /// </summary>
        public bool viewFlag;
        Camera _camera;
        /// <summary>
        /// World units per control pixel, taken as the larger of the X and Y fit ratios so both
        /// extents fit inside the control.
        /// </summary>
        public float scale;
        /// <summary>
        /// Records which layout the last display handler prepared: 0 points, 1 points from sPn, 2
        /// line segments, 3 coloured triangles.
        /// </summary>
        public int mode;
        public Vector4 currentWorldPosition;
        public Vector4 worldPosition;
        public Vector4d currentWorldPositionD;
        public Vector4d worldPositionD;
        /// <summary>
        /// 0 means idle. button5_Click moves it to 1 and allocates the line buffer only when it is
        /// still 0.
        /// </summary>
        public int Rmode;
        public bool RFlag;
        public int VBOLine;
        public int VAOLine;
        public Shader _shaderLine;
        public int VBOSquare;
        public int VAOSquare;
        public int EBOSquare;
        public Shader _shaderSquare;
        public float[] vDeletePoint;
        public uint[] iDeletePoint;
        public int VBODeletePoint;
        public int VAODeletePoint;
        public int EBODeletePoint;
        public int ElementCountDP;
        public Shader _shaderDeletePoint;
        public float[] vDeleteLine;
        public uint[] iDeleteLine;
        public int VBODeleteLine;
        public int VAODeleteLine;
        public int EBODeleteLine;
        public int ElementCountDL;
        public Shader _shaderDeleteLine;
        /// <summary>
        /// Set to 1 by button6_Click.
        /// </summary>
        public int Mmode;
        public int mX;
        public int mY;
        /// <summary>
        /// Toggle for DChgToolStripMenuItem_Click: 0 means the default fitted camera, 1 means the
        /// fixed spherical viewpoint.
        /// </summary>
        public int Dmode;
        public int dX;
        public int dY;
        public float theta;
        public float thetaDelta;
        public float phiDelta;
        public Shader _shaderXYZ;
        public float[] verticesXYZ;
        public float[] colorsXYZ;
        public Shader _shaderBoundingBox;
        public float[] verticesBB;
        public uint[] indicesBB;
        public const int devX = 8;
        public const int devY = 1;

        /// <summary>
        /// Small tolerance for comparing double values.
        /// </summary>
        public const double GOSA = 0.0001;
        /// <summary>
        /// Pi as a double, used to turn degrees into radians in the camera placement maths.
        /// </summary>
        public const double PAI = 3.141592653589793;
        //カーソル
        public Cursor pHand;
        public Cursor gHand;
        public Cursor magnify;

        public const string ExpiryF = "exdmsg.inf";
        public const int LRDays = 30;

        public bool GradDisp;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem FileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem NewCSVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem NewDXFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem OpenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SaveOwToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SaveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SaveCSVToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem Upath1ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem Upath2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem Upath3ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem Upath4ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem Upath5ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem EndToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DispToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ZinToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ZoutOToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RinToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RoutSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem EditToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PointToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TriangleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem KoushiToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ManualStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem VersionStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton DXFReadButton;
        private System.Windows.Forms.ToolStripButton FileOpenButton;
        private System.Windows.Forms.ToolStripButton CSVReadButton;
        private System.Windows.Forms.ToolStripButton FileSaveButton;
        private System.Windows.Forms.ToolStripButton CSVSaveButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton DispAllButton;
        private System.Windows.Forms.ToolStripMenuItem MoveToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton ZoomInButton;
        private System.Windows.Forms.ToolStripButton ZoomOutButton;
        private System.Windows.Forms.ToolStripButton AreaBigButton;
        private System.Windows.Forms.ToolStripButton AreaSmallButton;
        private System.Windows.Forms.ToolStripButton AreaMoveButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton SetToolButton;
        private System.Windows.Forms.ToolStripButton PointToolButton;
        private System.Windows.Forms.ToolStripButton TriangleToolButton;
        private System.Windows.Forms.ToolStripButton KoushiToolButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripTextBox ZahyoTextBox;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripButton CancelButton;
        private System.ComponentModel.BackgroundWorker backgroundWorker2;
        private System.Windows.Forms.ToolStripMenuItem EnvToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DelLineToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton DelLineButton;
        private System.Windows.Forms.ToolStripButton GradtoolButton;
        private System.Windows.Forms.ToolStripMenuItem GradToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DelPointToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton DelPointButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem CalVolToolStripMenuItem;
        private System.ComponentModel.BackgroundWorker backgroundWorker3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripButton MVolClasButton;
        private OpenTK.GLControl glControl1;
        private System.Windows.Forms.ToolStripButton Change2D3DButton;
        private System.Windows.Forms.ToolStripButton BoundingBoxButton;
        private System.Windows.Forms.ToolStripMenuItem DChgToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem BoundToolStripMenuItem;


        /// <summary>
        /// The wheel handler is attached at control load, so wheel events only reach
        /// glControl1_MouseWheel after this runs. Each Load adds one more subscription.
        /// </summary>
        private void glControl1_Load(object sender, EventArgs e) {
            this.glControl1.MouseWheel += new MouseEventHandler(glControl1_MouseWheel);
        }

        //３Ｄ表示　計測点
        private void button1_Click(object sender, EventArgs e) {
            // Clear colour is black with zero alpha. It takes effect on the next GL.Clear.
            GL.ClearColor(0.0F, 0.0F, 0.0F, 0.0F);//背景を黒にする

            // Subtracting the minimum corner keeps the values small before the cast to float, so
            // less precision is lost. For example, x = 12345.678 with Px1 = 12300 is stored as
            // 45.678.
            vertices = new float[oPn.Count * 3];
            int i = 0;
            double px1 = jkn.Px1; double px2 = jkn.Px2; double py1 = jkn.Py1; double py2 = jkn.Py2; double pz1 = jkn.Pz1; double pz2 = jkn.Pz2;
            for (int k = 0; k < oPn.Count; k++) {
                vertices[i] = (float)(oPn[k].x - px1);
                i = i + 1;
                vertices[i] = (float)(oPn[k].y - py1);
                i = i + 1;
                vertices[i] = (float)(oPn[k].z - pz1);
                i = i + 1;
            }

            // Every point gets the same red colour (1,0,0), one RGB triple per vertex so that it
            // lines up with vertices.
            colors = new float[oPn.Count * 3];
            int c = 0;
            for (int k = 0; k < oPn.Count; k++) {
                colors[c] = 1.0f;
                c = c + 1;
                colors[c] = 0.0f;
                c = c + 1;
                colors[c] = 0.0f;
                c = c + 1;
            }

            // The position buffer is bound before the vertex array is created. VertexAttribPointer
            // records whichever ARRAY_BUFFER is bound at call time, so attribute 0 reads from VBO.
            int VBO = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBO);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

            // Binding the vertex array before the attribute calls makes it store attribute 0 and
            // attribute 1 setup for the draw.
            VertexArrayObject = GL.GenVertexArray();
            GL.BindVertexArray(VertexArrayObject);

            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);
            GL.EnableVertexAttribArray(0);

            // Rebinding to the colour buffer before the second VertexAttribPointer is what makes
            // attribute 1 read colours rather than positions. Both use a 12-byte stride and offset
            // 0.
            int VBO2 = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBO2);
            GL.BufferData(BufferTarget.ArrayBuffer, colors.Length * sizeof(float), colors, BufferUsageHint.StaticDraw);
            GL.VertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);
            GL.EnableVertexAttribArray(1);



            // The shader paths are relative, so they resolve against the process working
            // directory.
            _shader = new Shader("Shaders/shader.vert", "Shaders/shader.frag");
            _shader.Use();

            // Each ratio is world units per pixel, with 50 units of margin added to the extent.
            // Extent X 1950 on a 1000-pixel width gives 2.0, and extent Y 450 on a 500-pixel
            // height gives 1.0. The larger value, 2.0, is kept so the view spans 2000 by 1000
            // units.
            float ratioX = (float)(px2 - px1 + 50) / this.glControl1.ClientSize.Width;
            float ratioY = (float)(py2 - py1 + 50) / this.glControl1.ClientSize.Height;
            if (ratioX < ratioY) {
                scale = ratioY;
            } else {
                scale = ratioX;
            }

            // The camera sits over the middle of the offset XY extent at z = 250. It gets the
            // visible width and height in world units, control pixels times scale.
            _camera = new Camera(new Vector3((float)(px2 - px1) / 2, (float)(py2 - py1) / 2, 250f), this.glControl1.ClientSize.Width * scale, this.glControl1.ClientSize.Height * scale);

            // The camera also gets the raw scale and the pixel size of the control, stored as
            // separate properties after construction.
            _camera.Scale = scale;
            _camera.ControlWidth = this.glControl1.ClientSize.Width;
            _camera.ControlHeight = this.glControl1.ClientSize.Height;

            viewFlag = true;
            mode = 0;
            // GL.BufferData has already copied the arrays into GPU buffers, so the CPU copies can
            // be dropped here.
            vertices = null;
            colors = null;
            this.glControl1.Refresh();
        }


        //３Ｄ表示　三角形＋計測点
        private void button2_Click(object sender, EventArgs e) {
            GL.ClearColor(0.0F, 0.0F, 0.0F, 0.0F);//背景を黒にする
            // Same offset, red colouring and buffer layout as button1_Click, but built from sPn.
            // Unlike button1_Click, the arrays are left in the fields afterwards.
            vertices = new float[sPn.Count * 3];
            int i = 0;
            double px1 = jkn.Px1; double px2 = jkn.Px2; double py1 = jkn.Py1; double py2 = jkn.Py2; double pz1 = jkn.Pz1; double pz2 = jkn.Pz2;
            for (int k = 0; k < sPn.Count; k++) {
                vertices[i] = (float)(sPn[k].x - px1);
                i = i + 1;
                vertices[i] = (float)(sPn[k].y - py1);
                i = i + 1;
                vertices[i] = (float)(sPn[k].z - pz1);
                i = i + 1;
            }
            colors = new float[sPn.Count * 3];
            int c = 0;
            for (int k = 0; k < sPn.Count; k++) {
                colors[c] = 1.0f;
                c = c + 1;
                colors[c] = 0.0f;
                c = c + 1;
                colors[c] = 0.0f;
                c = c + 1;
            }
            // Position buffer bound first, then the vertex array is created, so attribute 0
            // captures VBO. VBO2 is then bound for attribute 1.
            int VBO = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBO);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

            VertexArrayObject = GL.GenVertexArray();
            GL.BindVertexArray(VertexArrayObject);

            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);
            GL.EnableVertexAttribArray(0);

            int VBO2 = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBO2);
            GL.BufferData(BufferTarget.ArrayBuffer, colors.Length * sizeof(float), colors, BufferUsageHint.StaticDraw);
            GL.VertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);
            GL.EnableVertexAttribArray(1);

            _shader = new Shader("Shaders/shader.vert", "Shaders/shader.frag");
            _shader.Use();
            // Same fit calculation as button1_Click: the larger of the two margin-padded
            // world-per-pixel ratios.
            float ratioX = (float)(px2 - px1 + 50) / this.glControl1.ClientSize.Width;
            float ratioY = (float)(py2 - py1 + 50) / this.glControl1.ClientSize.Height;
            if (ratioX < ratioY) {
                scale = ratioY;
            } else {
                scale = ratioX;
            }
            _camera = new Camera(new Vector3((float)(px2 - px1) / 2, (float)(py2 - py1) / 2, 250f), this.glControl1.ClientSize.Width * scale, this.glControl1.ClientSize.Height * scale);
            _camera.Scale = scale;
            _camera.ControlWidth = this.glControl1.ClientSize.Width;
            _camera.ControlHeight = this.glControl1.ClientSize.Height;
            viewFlag = true;
            // Mode 1 marks the sPn point layout prepared by this handler.
            mode = 1;
            this.glControl1.Refresh();
        }

        //３Ｄ表示　三角形
        private void button3_Click(object sender, EventArgs e) {
            GL.ClearColor(0.0F, 0.0F, 0.0F, 0.0F);//背景を黒にする
            vertices = new float[sPn.Count * 3];
            int i = 0;
            double px1 = jkn.Px1; double px2 = jkn.Px2; double py1 = jkn.Py1; double py2 = jkn.Py2; double pz1 = jkn.Pz1; double pz2 = jkn.Pz2;
            for (int k = 0; k < sPn.Count; k++) {
                vertices[i] = (float)(sPn[k].x - px1);
                i = i + 1;
                vertices[i] = (float)(sPn[k].y - py1);
                i = i + 1;
                vertices[i] = (float)(sPn[k].z - pz1);
                i = i + 1;
            }
            // Each tLn entry whose p1 is not negative adds the pair p1, p2. Entries with a
            // negative p1 are skipped. The array is sized three per entry, so slots past the last
            // written pair stay 0.
            indices = new uint[tLn.Count * 3];
            int c = 0;
            for (int k = 0; k < tLn.Count; k++) {
                if (tLn[k].p1 >= 0) {
                    indices[c] = (uint)tLn[k].p1; c = c + 1; indices[c] = (uint)tLn[k].p2; c = c + 1;
                }
            }
            int VBO = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBO);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);


            // Two shaders are built from the same files so that each can hold its own aColor
            // uniform value (set to red and cyan below).
            _shader = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
            _shader2 = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
            _shader.Use();
            _shader2.Use();
            // The position VBO is still bound on ARRAY_BUFFER, so both vertex arrays point their
            // aPosition attribute at the same vertex data.
            VertexArrayObject = GL.GenVertexArray();
            GL.BindVertexArray(VertexArrayObject);
            var vertexLocation = _shader.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(vertexLocation);
            GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

            VertexArrayObject2 = GL.GenVertexArray();
            GL.BindVertexArray(VertexArrayObject2);
            var vertexLocation2 = _shader2.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(vertexLocation2);
            GL.VertexAttribPointer(vertexLocation2, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

            // The element buffer is bound while VertexArrayObject2 is the bound vertex array.
            // Element-array binding is part of vertex array state, so these indices are recorded
            // in VertexArrayObject2.
            int EBO = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, EBO);
            // sizeof(int) equals the 4-byte size of uint, so the byte count matches the uint
            // array.
            GL.BufferData(BufferTarget.ElementArrayBuffer, indices.Length * sizeof(int), indices, BufferUsageHint.StaticDraw);


            _shader.SetVector3("aColor", new Vector3(1.0f, 0.0f, 0.0f));
            _shader2.SetVector3("aColor", new Vector3(0.0f, 1.0f, 1.0f));

            float ratioX = (float)(px2 - px1 + 50) / this.glControl1.ClientSize.Width;
            float ratioY = (float)(py2 - py1 + 50) / this.glControl1.ClientSize.Height;
            if (ratioX < ratioY) {
                scale = ratioY;
            } else {
                scale = ratioX;
            }
            _camera = new Camera(new Vector3((float)(px2 - px1) / 2, (float)(py2 - py1) / 2, 250f), this.glControl1.ClientSize.Width * scale, this.glControl1.ClientSize.Height * scale);
            _camera.Scale = scale;
            _camera.ControlWidth = this.glControl1.ClientSize.Width;
            _camera.ControlHeight = this.glControl1.ClientSize.Height;

            viewFlag = true;
            // Mode 2 marks the line-segment layout with two single-colour shaders.
            mode = 2;
            this.glControl1.Refresh();
        }

        //３Ｄ表示　同定三角形
        private void button4_Click(object sender, EventArgs e) {
            GL.ClearColor(0.0F, 0.0F, 0.0F, 0.0F);//背景を黒にする
            vertices = new float[sPn.Count * 3];
            int i = 0;
            double px1 = jkn.Px1; double px2 = jkn.Px2; double py1 = jkn.Py1; double py2 = jkn.Py2; double pz1 = jkn.Pz1; double pz2 = jkn.Pz2;
            for (int k = 0; k < sPn.Count; k++) {
                vertices[i] = (float)(sPn[k].x - px1);
                i = i + 1;
                vertices[i] = (float)(sPn[k].y - py1);
                i = i + 1;
                vertices[i] = (float)(sPn[k].z - pz1);
                i = i + 1;
            }
            // Each sTr entry whose p1 is not negative adds its three corner indices p1, p2, p3.
            // Entries with a negative p1 are skipped.
            indices = new uint[sTr.Count * 3];
            int c = 0;
            for (int k = 0; k < sTr.Count; k++) {
                if (sTr[k].p1 >= 0) {
                    indices[c] = (uint)sTr[k].p1; c = c + 1; indices[c] = (uint)sTr[k].p2; c = c + 1; indices[c] = (uint)sTr[k].p3; c = c + 1;
                }
            }
            // Colour comes from ZtoRGB on the raw z, not the offset one, and each byte is scaled
            // to 0..1. For example, an R of 255 becomes 1.0 and 128 becomes about 0.502.
            colors = new float[sPn.Count * 3];
            int j = 0;
            for (int k = 0; k < sPn.Count; k++) {
                Color Sc = ZtoRGB(sPn[k].z);

                colors[j] = Sc.R / 255f;
                j = j + 1;
                colors[j] = Sc.G / 255f;
                j = j + 1;
                colors[j] = Sc.B / 255f;
                j = j + 1;
            }
            // Segment pairs from tLn, built with the same negative-p1 skip as button3_Click. They
            // are kept in indices2, while this handler uploads only the triangle indices.
            indices2 = new uint[tLn.Count * 3];
            c = 0;
            for (int k = 0; k < tLn.Count; k++) {
                if (tLn[k].p1 >= 0) {
                    indices2[c] = (uint)tLn[k].p1; c = c + 1; indices2[c] = (uint)tLn[k].p2; c = c + 1;
                }
            }
            int VBO = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBO);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

            // The attribute locations for aPosition and aColor are looked up by name from this
            // shader.
            _shader = new Shader("Shaders/shader_Flat.vert", "Shaders/shader_Flat.frag");

            _shader.Use();
            VertexArrayObject = GL.GenVertexArray();
            GL.BindVertexArray(VertexArrayObject);
            var vertexLocation = _shader.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(vertexLocation);
            GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);
            // The element buffer is bound while VertexArrayObject is bound, so the triangle
            // indices become part of that vertex array.
            int EBO = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, EBO);
            GL.BufferData(BufferTarget.ElementArrayBuffer, indices.Length * sizeof(int), indices, BufferUsageHint.StaticDraw);

            // Binding a new ARRAY_BUFFER does not change the element binding already stored in the
            // vertex array. It only decides which buffer the aColor attribute reads.
            int VBO2 = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBO2);
            GL.BufferData(BufferTarget.ArrayBuffer, colors.Length * sizeof(float), colors, BufferUsageHint.StaticDraw);
            var colorLocation = _shader.GetAttribLocation("aColor");
            GL.EnableVertexAttribArray(colorLocation);
            GL.VertexAttribPointer(colorLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);
            float ratioX = (float)(px2 - px1 + 50) / this.glControl1.ClientSize.Width;
            float ratioY = (float)(py2 - py1 + 50) / this.glControl1.ClientSize.Height;
            if (ratioX < ratioY) {
                scale = ratioY;
            } else {
                scale = ratioX;
            }
            _camera = new Camera(new Vector3((float)(px2 - px1) / 2, (float)(py2 - py1) / 2, 250f), this.glControl1.ClientSize.Width * scale, this.glControl1.ClientSize.Height * scale);
            _camera.Scale = scale;
            _camera.ControlWidth = this.glControl1.ClientSize.Width;
            _camera.ControlHeight = this.glControl1.ClientSize.Height;
            viewFlag = true;
            // Mode 3 marks the per-vertex coloured triangle layout.
            mode = 3;
            this.glControl1.Refresh();
        }

        //計測点厳選時
        private void button5_Click(object sender, EventArgs e) {
            // Acts only when Rmode is 0, so repeated clicks allocate one line buffer. vLine holds
            // six floats, the x,y,z of two endpoints.
            if (Rmode == 0) {
                vLine = new float[6];
                Rmode = 1;
                // RFlag starts false for each new selection.
                RFlag = false;
                VBOLine = GL.GenBuffer();
            }
        }

        //３Ｄ表示移動
        private void button6_Click(object sender, EventArgs e) {
            // Only sets the move mode flag. Any motion handling depends on code that reads Mmode.
            Mmode = 1;
        }

        //定位置表示切り替え
        private void DChgToolStripMenuItem_Click(object sender, EventArgs e) {
            // This runs before the branch on every click and needs _camera to exist. One of the
            // display handlers must have been clicked first.
            _camera.SetVectors2();
            double px1 = jkn.Px1; double px2 = jkn.Px2; double py1 = jkn.Py1; double py2 = jkn.Py2; double pz1 = jkn.Pz1; double pz2 = jkn.Pz2;
            // The largest extent of the three axes, times 1.5, becomes the orbit distance. Extents
            // 100, 40 and 20 give 150.
            float zoom1 = (float)(px2 - px1); float zoom2 = (float)(py2 - py1); float zoom3 = (float)(pz2 - pz1);
            if (zoom1 < zoom2) {
                zoom1 = zoom2;
            }
            if (zoom1 < zoom3) {
                zoom1 = zoom3;
            }
            zoom1 = zoom1 * 1.5f;

            // When the fixed viewpoint is active, this branch goes back to the default view. It
            // repeats the display handlers' fit calculation and replaces the camera with a new
            // one.
            if (Dmode == 1) {
                Dmode = 0;
                float ratioX = (float)(px2 - px1 + 50) / this.glControl1.ClientSize.Width;
                float ratioY = (float)(py2 - py1 + 50) / this.glControl1.ClientSize.Height;
                if (ratioX < ratioY) {
                    scale = ratioY;
                } else {
                    scale = ratioX;
                }
                // SetVectors is called on the outgoing camera just before it is replaced.
                _camera.SetVectors();
                _camera = new Camera(new Vector3((float)(px2 - px1) / 2, (float)(py2 - py1) / 2, 250f), this.glControl1.ClientSize.Width * scale, this.glControl1.ClientSize.Height * scale);
                _camera.Scale = scale;
                _camera.ControlWidth = this.glControl1.ClientSize.Width;
                _camera.ControlHeight = this.glControl1.ClientSize.Height;
                this.glControl1.Refresh();
            } else {
                // The target is the centre of the bounding box in offset coordinates, because
                // vertices were shifted by the minimum corner. Half of each extent is therefore
                // the centre.
                _camera.TargetPosition = new Vector3((float)(px2 - px1) / 2, (float)(py2 - py1) / 2, (float)(pz2 - pz1) / 2);
                _camera.TargetPositionZero = _camera.TargetPosition;
                _camera.RotateCenterPosition = _camera.TargetPositionZero;
                // Spherical angles in degrees. With theta 270 and phi 89, cos(phi) is about
                // 0.01745 and sin(theta) is -1. At zoom 150 the offset is about (0, -2.62,
                // 149.98), almost straight above the target and tilted slightly toward -Y.
                theta = 270f;
                phi = 89f;
                Vector3 posc;
                posc.X = (float)(zoom1 * Math.Cos(phi * PAI / 180.0) * Math.Cos(theta * PAI / 180.0));
                posc.Y = (float)(zoom1 * Math.Cos(phi * PAI / 180.0) * Math.Sin(theta * PAI / 180.0));
                posc.Z = (float)(zoom1 * Math.Sin(phi * PAI / 180.0));
                _camera.Position = new Vector3(_camera.TargetPosition.X + posc.X, _camera.TargetPosition.Y + posc.Y, _camera.TargetPosition.Z + posc.Z);
                _camera.Rotate(Vector2.Zero);
                Dmode = 1;
                // The axes and bounding box are drawn only when switching into the fixed
                // viewpoint.
                Draw_XYZAxis();
                Draw_BoundingBox();
                this.glControl1.Refresh();
            }
        }


        /// <summary>
        /// Releases every tracked GL object and clears viewFlag. A handle of -1 means nothing is
        /// allocated, and resetting each handle to -1 after deletion lets the method be called
        /// again without deleting twice.
        /// </summary>
        public void Init_3DView() {
            vertices = null;
            colors = null;
            indices = null;
            for (int i = 0; i < VBOs.Length; i++) {
                if (VBOs[i] != -1) {
                    GL.BindBuffer(BufferTarget.ArrayBuffer, VBOs[i]);
                    GL.DeleteBuffer(VBOs[i]);
                    VBOs[i] = -1;
                }
            }
            for (int i = 0; i < VAOs.Length; i++) {
                if (VAOs[i] != -1) {
                    GL.BindVertexArray(VAOs[i]);
                    GL.DeleteVertexArray(VAOs[i]);
                    VAOs[i] = -1;
                }
            }
            for (int i = 0; i < EBOs.Length; i++) {
                if (EBOs[i] != -1) {
                    GL.BindBuffer(BufferTarget.ArrayBuffer, EBOs[i]);
                    GL.DeleteBuffer(EBOs[i]);
                    EBOs[i] = -1;
                }
            }
            // Zeroing the counts means no stale element count refers to a deleted buffer.
            for (int i = 0; i < ElementCount.Length; i++) {
                ElementCount[i] = 0;
            }

            if (VBOGradationColor != -1) {
                GL.BindBuffer(BufferTarget.ArrayBuffer, VBOGradationColor);
                GL.DeleteBuffer(VBOGradationColor);
                VBOGradationColor = -1;
            }
            // Axis data and its buffers are released with the same -1 convention.
            verticesXYZ = null;
            colorsXYZ = null;
            if (VBOXYZ != -1) {
                GL.BindBuffer(BufferTarget.ArrayBuffer, VBOXYZ);
                GL.DeleteBuffer(VBOXYZ);
                VBOXYZ = -1;
            }
            if (VAOXYZ != -1) {
                GL.BindVertexArray(VAOXYZ);
                GL.DeleteVertexArray(VAOXYZ);
                VAOXYZ = -1;
            }
            if (VBOXYZColor != -1) {
                GL.BindBuffer(BufferTarget.ArrayBuffer, VBOXYZColor);
                GL.DeleteBuffer(VBOXYZColor);
                VBOXYZColor = -1;
            }
            // Bounding-box arrays and GL objects are released with the same -1 convention.
            verticesBB = null;
            indicesBB = null;
            if (VBOBB != -1) {
                GL.BindBuffer(BufferTarget.ArrayBuffer, VBOBB);
                GL.DeleteBuffer(VBOBB);
                VBOBB = -1;
            }
            if (VAOBB != -1) {
                GL.BindVertexArray(VAOBB);
                GL.DeleteVertexArray(VAOBB);
                VAOBB = -1;
            }
            if (EBOBB != -1) {
                GL.BindBuffer(BufferTarget.ArrayBuffer, EBOBB);
                GL.DeleteBuffer(EBOBB);
                EBOBB = -1;
            }
            // Cleared last, once all the objects above have been released.
            viewFlag = false;
        }

        /// <summary>
        /// Sets every entry of ViewKinds to false. The array length stays the same.
        /// </summary>
        public void Init_ViewKinds() {
            for (int i = 0; i < ViewKinds.Length; i++) {
                ViewKinds[i] = false;
            }
        }
    }
}
