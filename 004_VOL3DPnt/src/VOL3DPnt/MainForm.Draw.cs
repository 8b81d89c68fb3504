/*
 * Builds the OpenGL buffers for the 3D view. Each Draw_ method copies one set of shapes (points,
 * lines, triangles, grid lines or grid points) into a scratch array. It shifts every coordinate by
 * jkn.Px1/Py1/Pz1 so the range starts at the origin, uploads the array to a VBO (plus an EBO for
 * indexed sets), records the attribute layout in a VAO and sets that set's ViewKinds flag. Slots 0
 * to 7 of VBOs, VAOs, ElementCount and ViewKinds each belong to one kind of shape. Create_3DData
 * and Create_3DData_Gradation run the initializers first and then the Draw_ methods, and the
 * shared fields vertices, indices and colors serve only as scratch between uploads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;


namespace VOL3DPnt
{
    public partial class MainForm : Form
    {
        //--- 表示範囲の位置とスケールの初期化処理 ---

        public void Init_Camera_Position()
        {
            // Fits the whole range into the control: the extent along each axis comes from jkn's
            // pairs of limits, and scale becomes the larger of the two units-per-pixel ratios so
            // neither width nor height overflows.
            float sizeX = (float)(jkn.Px2 - jkn.Px1);
            float sizeY = (float)(jkn.Py2 - jkn.Py1);
            float sizeZ = (float)(jkn.Pz2 - jkn.Pz1);

            // Example: sizeX 950, sizeY 450 and an 800x600 client give tx = 1000/800 = 1.25 and ty
            // = 500/600 ≈ 0.83. Scale is then 1.25, so the X extent with its 50-unit margin fills
            // the width exactly while Y has spare room.
            float tx = (sizeX + 50.0f) / glControl1.ClientSize.Width;
            float ty = (sizeY + 50.0f) / glControl1.ClientSize.Height;

            if (tx < ty)
                scale = ty;
            else scale = tx;

            // A new camera replaces any earlier one on every call. It starts over the center of
            // the XY range, 25 units above the top of the shifted Z range, and receives the client
            // size both as it is and multiplied by scale.
            _camera = new LearnOpenTK.Common.Camera(new Vector3(sizeX / 2, sizeY / 2, sizeZ + 25), glControl1.ClientSize.Width * scale, glControl1.ClientSize.Height * scale, glControl1.ClientSize.Width, glControl1.ClientSize.Height, scale);

            // When Dmode is positive, the camera is moved onto an orbit around the center of the
            // box, at a distance of 1.5 times the longest side.
            if (Dmode > 0)
            {
                float max = sizeX;

                if (sizeY > max)
                    max = sizeY;
                if (sizeZ > max)
                    max = sizeZ;

                max *= 1.5f;

                // The same center is stored as the target, the zero target and the rotation
                // center, so rotation starts out around the middle of the box.
                _camera.TargetPosition = new Vector3(sizeX / 2, sizeY / 2, sizeZ / 2);
                _camera.TargetPositionZero = _camera.TargetPosition;
                _camera.RotateCenterPosition = _camera.TargetPositionZero;

                // theta and phi are assigned as fields, not locals, so these starting angles
                // outlive the call. phi 89.9 rather than 90 leaves a small horizontal offset, so
                // the view direction is not exactly along Z.
                theta = 270.0f;
                phi = 89.9f;

                Vector3 v;
                // Spherical to Cartesian, with degrees converted through PAI / 180. With sides
                // 100, 80 and 40 the radius is 150, and theta 270 with phi 89.9 give v ≈ (0,
                // -0.26, 150): nearly straight above the center and slightly toward -Y.
                v.X = (float)(max * Math.Cos(phi * PAI / 180.0) * Math.Cos(theta * PAI / 180.0));
                v.Y = (float)(max * Math.Cos(phi * PAI / 180.0) * Math.Sin(theta * PAI / 180.0));
                v.Z = (float)(max * Math.Sin(phi * PAI / 180.0));

                _camera.Position = new Vector3(_camera.TargetPosition.X + v.X, _camera.TargetPosition.Y + v.Y, _camera.TargetPosition.Z + v.Z);
                _camera.Rotate(Vector2.Zero);
            }

            // Refresh makes the control repaint with the new camera.
            glControl1.Refresh();
        }

        /// <summary>
        /// Returns true as soon as any ViewKinds slot is set, and false for an all-false or empty
        /// array.
        /// </summary>
        public bool Judge_ViewFlag()
        {
            for (int i = 0; i < ViewKinds.Length; i++)
            {
                if (ViewKinds[i])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the scene: the initializers run first so the Draw_ methods fill freshly reset
        /// slots, then each shape set is uploaded in turn. Unlike Create_3DData_Gradation, it does
        /// not call Init_Camera_Position itself.
        /// </summary>
        public void Create_3DData()
        {
            //--- 3次元ビューの各種初期化処理 ---
            Init_3DView();

            //--- 3次元ビューのパーツ分類フラグを初期化 ---
            Init_ViewKinds();

            //--- 3次元データの作成 ---
            if (tLn.Count > 0)
                Draw_TLine();

            // Only one point set is drawn. sPn wins whenever it has entries, and oPn with its oLn
            // lines is used only when sPn is empty. Points and lines come from the same list so
            // the line indices match the uploaded vertices.
            if (sPn.Count > 0)
            {
                Draw_Point(sPn);
                Draw_SLine(sLn);
            }
            else if (oPn.Count > 0)
            {
                Draw_Point(oPn);
                Draw_SLine(oLn);
            }

            // Grid and grid points are called unconditionally here; each returns early on its own
            // switches and counts.
            Draw_Grid();
            Draw_GridPoint();

            // Axes and bounding box are added only when Dmode is positive, the same condition
            // under which Init_Camera_Position puts the camera on an orbit.
            if (Dmode > 0)
            {
                Draw_XYZAxis();
                Draw_BoundingBox();
            }
        }

        /// <summary>
        /// Same flow as Create_3DData but for the colored surface. It resets the camera with
        /// Init_Camera_Position before uploading, and draws only the sLn lines and the sTr
        /// triangles, without points, tLn lines or the grid.
        /// </summary>
        public void Create_3DData_Gradation()
        {
            //--- 3次元ビューの各種初期化処理 ---
            Init_3DView();

            //--- 3次元ビューのパーツ分類フラグを初期化 ---
            Init_ViewKinds();

            // Called after the initializers, so each creation of this view builds a new camera.
            Init_Camera_Position();

            //--- 3次元データの作成 ---
            Draw_SLine(sLn);
            // Draw_Gradation returns without uploading when tLn is empty, even though it reads
            // sTr.
            Draw_Gradation();

            if (Dmode > 0)
            {
                Draw_XYZAxis();
                Draw_BoundingBox();
            }
        }

        /// <summary>
        /// Uploads one point list into slot 0 (oPn, blue) or slot 1 (red). The test is by
        /// reference, so any list other than oPn itself takes the second branch, which reads sPn.
        /// Points with n at or below -1 are dropped, which compacts the array so positions no
        /// longer line up with list indices.
        /// </summary>
        public void Draw_Point(List<Point> points)
        {
            // A zero PDispSW returns at once, leaving slots 0 and 1 and their ViewKinds flags as
            // they were.
            if (jkn.PDispSW == 0) return;

            GL.ClearColor(0.0f, 0.0f, 0.0f, 0f);

            if (points == oPn)
            {
                // Sized for every point; skipped points leave an unused tail that the resize
                // trims. Example: 5 points with one marked -1 fill j = 12, so ElementCount[0] is 4
                // and the array shrinks from 15 to 12 floats.
                vertices = new float[oPn.Count * 3];

                int j = 0;
                for (int i = 0; i < oPn.Count; i++)
                {
                    if (oPn[i].n <= -1) continue;

                    vertices[j] = (float)(oPn[i].x - jkn.Px1); j++;
                    vertices[j] = (float)(oPn[i].y - jkn.Py1); j++;
                    vertices[j] = (float)(oPn[i].z - jkn.Pz1); j++;
                }

                ElementCount[0] = j / 3;
                if (vertices.Length != j)
                {
                    Array.Resize(ref vertices, j);					// vertices配列を実際のサイズの配列に置き換える
                }

                // The VBO is bound before the VAO exists. VertexAttribPointer below records
                // whichever ArrayBuffer is bound at that moment into the VAO, so this order ties
                // VAOs[0] to VBOs[0].
                VBOs[0] = GL.GenBuffer();
                GL.BindBuffer(BufferTarget.ArrayBuffer, VBOs[0]);
                GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

                // A fresh Shader is built on each call. Both branches write _shaderPoint, so the
                // field keeps only the shader of the branch that ran last.
                _shaderPoint = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
                _shaderPoint.Use();

                VAOs[0] = GL.GenVertexArray();
                GL.BindVertexArray(VAOs[0]);

                var vertexLocation = _shaderPoint.GetAttribLocation("aPosition");
                GL.EnableVertexAttribArray(vertexLocation);
                // Tightly packed x, y, z floats: stride 12 bytes, offset 0.
                GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

                _shaderPoint.SetVector3("aColor", new Vector3(0f, 0f, 1f));

                ViewKinds[0] = true;
            }
            else
            {
                vertices = new float[sPn.Count * 3];
                int j = 0;
                for (int i = 0; i < sPn.Count; i++)
                {
                    if (sPn[i].n <= -1) continue;

                    vertices[j] = (float)(sPn[i].x - jkn.Px1); j++;
                    vertices[j] = (float)(sPn[i].y - jkn.Py1); j++;
                    vertices[j] = (float)(sPn[i].z - jkn.Pz1); j++;
                }

                ElementCount[1] = j / 3;
                if (vertices.Length != j)
                {
                    Array.Resize(ref vertices, j);					// vertices配列を実際のサイズの配列に置き換える
                }

                VBOs[1] = GL.GenBuffer();
                GL.BindBuffer(BufferTarget.ArrayBuffer, VBOs[1]);
                GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

                _shaderPoint = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
                _shaderPoint.Use();

                VAOs[1] = GL.GenVertexArray();
                GL.BindVertexArray(VAOs[1]);

                var vertexLocation = _shaderPoint.GetAttribLocation("aPosition");
                GL.EnableVertexAttribArray(vertexLocation);
                GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

                _shaderPoint.SetVector3("aColor", new Vector3(1f, 0f, 0f));

                ViewKinds[1] = true;
            }

            // Later Draw_ calls overwrite mode: the line uploads set 2, and the gradation, grid
            // and delete-point uploads set 3.
            viewFlag = true;
            mode = 0;

            // BufferData has copied the data into GPU memory, so the scratch arrays can be
            // released.
            vertices = null;
            colors = null;
        }

        /// <summary>
        /// Uploads indexed lines. Slot 2 uses oPn/oLn when the oLn list itself is passed; otherwise
        /// slot 3 uses sPn/sLn whatever the argument is. Unlike Draw_Point, every point is
        /// uploaded, so p1 and p2 index straight into the buffer, and the lines are filtered
        /// instead.
        /// </summary>
        public void Draw_SLine(List<SLine> lines)
        {
            if (jkn.SDispSW == 0) return;

            GL.ClearColor(0.0f, 0.0f, 0.0f, 0f);

            if (lines == oLn)
            {
                vertices = new float[oPn.Count * 3];
                int j = 0;
                for (int i = 0; i < oPn.Count; i++)
                {
                    vertices[j] = (float)(oPn[i].x - jkn.Px1); j++;
                    vertices[j] = (float)(oPn[i].y - jkn.Py1); j++;
                    vertices[j] = (float)(oPn[i].z - jkn.Pz1); j++;
                }

                indices = new uint[oLn.Count * 2];
                j = 0;
                for (int i = 0; i < oLn.Count; i++)
                {
                    // A line is kept only when both ends are valid indices into oPn and neither
                    // end point has n at or below -1. Example: with 10 points, a line (3, 10)
                    // fails the range test, and (2, 4) is dropped if oPn[4].n is -1.
                    if (oLn[i].p1 < 0 || oLn[i].p1 >= oPn.Count) continue;
                    if (oLn[i].p2 < 0 || oLn[i].p2 >= oPn.Count) continue;

                    if (oPn[oLn[i].p1].n <= -1 || oPn[oLn[i].p2].n <= -1) continue;

                    indices[j] = (uint)oLn[i].p1;
                    j++;
                    indices[j] = (uint)oLn[i].p2;
                    j++;
                }

                // For lines, ElementCount holds the number of indices, two per kept line, not a
                // vertex count as in the point slots.
                ElementCount[2] = j;
                if (indices.Length != j)
                {
                    Array.Resize(ref indices, j);					// indices配列を実際のサイズの配列に置き換える
                }

                VBOs[2] = GL.GenBuffer();
                GL.BindBuffer(BufferTarget.ArrayBuffer, VBOs[2]);
                GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

                _shaderSLine = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
                _shaderSLine.Use();

                VAOs[2] = GL.GenVertexArray();
                GL.BindVertexArray(VAOs[2]);

                var vertexLocation = _shaderSLine.GetAttribLocation("aPosition");
                GL.EnableVertexAttribArray(vertexLocation);
                GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

                // The EBO is bound while VAOs[2] is bound, so the VAO records it as its element
                // buffer. Binding it before the VAO would not attach it to VAOs[2].
                EBOs[2] = GL.GenBuffer();
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, EBOs[2]);
                GL.BufferData(BufferTarget.ElementArrayBuffer, indices.Length * sizeof(uint), indices, BufferUsageHint.StaticDraw);

                _shaderSLine.SetVector3("aColor", new Vector3(1f, 1f, 1f));

                ViewKinds[2] = true;
            }
            else
            {
                // Same steps as the oLn branch but on sPn and sLn, writing slot 3 with white as
                // the color.
                vertices = new float[sPn.Count * 3];
                int j = 0;
                for (int i = 0; i < sPn.Count; i++)
                {
                    vertices[j] = (float)(sPn[i].x - jkn.Px1); j++;
                    vertices[j] = (float)(sPn[i].y - jkn.Py1); j++;
                    vertices[j] = (float)(sPn[i].z - jkn.Pz1); j++;
                }

                indices = new uint[sLn.Count * 2];
                j = 0;
                for (int i = 0; i < sLn.Count; i++)
                {
                    if (sLn[i].p1 < 0 || sLn[i].p1 >= sPn.Count) continue;
                    if (sLn[i].p2 < 0 || sLn[i].p2 >= sPn.Count) continue;

                    if (sPn[sLn[i].p1].n <= -1 || sPn[sLn[i].p2].n <= -1) continue;

                    indices[j] = (uint)sLn[i].p1;
                    j++;
                    indices[j] = (uint)sLn[i].p2;
                    j++;
                }

                ElementCount[3] = j;
                if (indices.Length != j)
                {
                    Array.Resize(ref indices, j);					// indices配列を実際のサイズの配列に置き換える
                }

                VBOs[3] = GL.GenBuffer();
                GL.BindBuffer(BufferTarget.ArrayBuffer, VBOs[3]);
                GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

                _shaderSLine = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
                _shaderSLine.Use();

                VAOs[3] = GL.GenVertexArray();
                GL.BindVertexArray(VAOs[3]);

                var vertexLocation = _shaderSLine.GetAttribLocation("aPosition");
                GL.EnableVertexAttribArray(vertexLocation);
                GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

                EBOs[3] = GL.GenBuffer();
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, EBOs[3]);
                GL.BufferData(BufferTarget.ElementArrayBuffer, indices.Length * sizeof(uint), indices, BufferUsageHint.StaticDraw);

                _shaderSLine.SetVector3("aColor", new Vector3(1f, 1f, 1f));

                ViewKinds[3] = true;
            }

            viewFlag = true;
            mode = 2;

            vertices = null;
            indices = null;
        }

        /// <summary>
        /// Uploads tLn into slot 4 as cyan indexed lines over the sPn positions; the caller checks
        /// only that tLn has entries. Only the range test filters lines here, and the n of the end
        /// points is not examined.
        /// </summary>
        public void Draw_TLine()
        {
            // LDispSW also gates Draw_DeletePoint.
            if (jkn.LDispSW == 0) return;

            GL.ClearColor(0.0f, 0.0f, 0.0f, 0f);

            vertices = new float[sPn.Count * 3];
            int j = 0;
            for (int i = 0; i < sPn.Count; i++)
            {
                vertices[j] = (float)(sPn[i].x - jkn.Px1); j++;
                vertices[j] = (float)(sPn[i].y - jkn.Py1); j++;
                vertices[j] = (float)(sPn[i].z - jkn.Pz1); j++;
            }

            indices = new uint[tLn.Count * 2];
            j = 0;

            for (int i = 0; i < tLn.Count; i++)
            {
                // Example: with sPn.Count 6, a line (5, 6) is dropped, while (0, 5) adds 2 to
                // ElementCount[4].
                if (tLn[i].p1 < 0 || tLn[i].p1 >= sPn.Count) continue;
                if (tLn[i].p2 < 0 || tLn[i].p2 >= sPn.Count) continue;

                indices[j] = (uint)tLn[i].p1;
                j++;
                indices[j] = (uint)tLn[i].p2;
                j++;
            }

            ElementCount[4] = j;
            if (indices.Length != j)
            {
                Array.Resize(ref indices, j);					// indices配列を実際のサイズの配列に置き換える
            }

            VBOs[4] = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBOs[4]);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

            _shaderTLine = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
            _shaderTLine.Use();

            VAOs[4] = GL.GenVertexArray();
            GL.BindVertexArray(VAOs[4]);

            var vertexLocation = _shaderTLine.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(vertexLocation);
            GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

            EBOs[4] = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, EBOs[4]);
            GL.BufferData(BufferTarget.ElementArrayBuffer, indices.Length * sizeof(uint), indices, BufferUsageHint.StaticDraw);

            _shaderTLine.SetVector3("aColor", new Vector3(0f, 1f, 1f));

            ViewKinds[4] = true;

            viewFlag = true;
            mode = 2;

            vertices = null;
            indices = null;
        }

        /// <summary>
        /// Builds the colored surface in slot 5. sTr supplies three sPn indices per triangle, and
        /// each vertex gets a color from ZtoRGB, uploaded as a second buffer that the Flat shader
        /// reads through its aColor attribute.
        /// </summary>
        public void Draw_Gradation()
        {
            if (tLn.Count == 0) return;

            GL.ClearColor(0.0f, 0.0f, 0.0f, 0f);

            vertices = new float[sPn.Count * 3];
            int j = 0;
            for (int i = 0; i < sPn.Count; i++)
            {
                vertices[j] = (float)(sPn[i].x - jkn.Px1); j++;
                vertices[j] = (float)(sPn[i].y - jkn.Py1); j++;
                vertices[j] = (float)(sPn[i].z - jkn.Pz1); j++;
            }

            // Triangles with any corner outside 0..sPn.Count-1 are skipped whole, so indices
            // always come in complete threes, and ElementCount[5] counts indices. Example: with 4
            // points, a triangle (1, 2, 4) adds nothing.
            indices = new uint[sTr.Count * 3];
            j = 0;

            for (int i = 0; i < sTr.Count; i++)
            {
                if (sTr[i].p1 < 0 || sTr[i].p1 >= sPn.Count) continue;
                if (sTr[i].p2 < 0 || sTr[i].p2 >= sPn.Count) continue;
                if (sTr[i].p3 < 0 || sTr[i].p3 >= sPn.Count) continue;

                indices[j] = (uint)sTr[i].p1;
                j++;
                indices[j] = (uint)sTr[i].p2;
                j++;
                indices[j] = (uint)sTr[i].p3;
                j++;
            }

            ElementCount[5] = j;
            if (indices.Length != j)
            {
                Array.Resize(ref indices, j);					// indices配列を実際のサイズの配列に置き換える
            }

            // One color per point, in the same order as vertices, so index i picks both position
            // and color. ZtoRGB receives the raw z, not the value shifted by Pz1 that the
            // positions use. Channels map from 0..255 to 0..1, so 128 becomes about 0.502.
            colors = new float[sPn.Count * 3];
            j = 0;
            for (int i = 0; i < sPn.Count; i++)
            {
                System.Drawing.Color c = ZtoRGB(sPn[i].z);
                colors[j] = c.R / 255.0f;
                j++;
                colors[j] = c.G / 255.0f;
                j++;
                colors[j] = c.B / 255.0f;
                j++;
            }

            VBOs[5] = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBOs[5]);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

            _shaderGradation = new Shader("Shaders/shader_Flat.vert", "Shaders/shader_Flat.frag");
            _shaderGradation.Use();

            VAOs[5] = GL.GenVertexArray();
            GL.BindVertexArray(VAOs[5]);

            var vertexLocation = _shaderGradation.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(vertexLocation);
            GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

            EBOs[5] = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, EBOs[5]);
            GL.BufferData(BufferTarget.ElementArrayBuffer, indices.Length * sizeof(uint), indices, BufferUsageHint.StaticDraw);

            // Bound while VAOs[5] is still bound. The aColor pointer captures VBOGradationColor,
            // while the aPosition pointer above keeps VBOs[5], so both attributes live in one VAO
            // with separate buffers.
            VBOGradationColor = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBOGradationColor);
            GL.BufferData(BufferTarget.ArrayBuffer, colors.Length * sizeof(float), colors, BufferUsageHint.StaticDraw);

            var colorLocation = _shaderGradation.GetAttribLocation("aColor");
            GL.EnableVertexAttribArray(colorLocation);
            GL.VertexAttribPointer(colorLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

            ViewKinds[5] = true;

            viewFlag = true;
            mode = 3;

            vertices = null;
            indices = null;
            colors = null;
        }

        /// <summary>
        /// Builds the grid in slot 6 as endpoint pairs. Knx lines step along a direction rotated
        /// Krt degrees, and each runs (Kny-1)*Kdy along the perpendicular; then Kny lines do the
        /// reverse. All of them lie in one plane 5 units above the top of the shifted Z range.
        /// </summary>
        public void Draw_Grid()
        {
            if (jkn.KDispSW == 0) return;
            if (jkn.Knx <= 0) return;
            if (jkn.Kny <= 0) return;

            GL.ClearColor(0.0f, 0.0f, 0.0f, 0f);

            // At most two endpoints of three floats per line; skipped lines leave room that the
            // resize trims.
            vertices = new float[(jkn.Knx + jkn.Kny) * 2 * 3];
            int j = 0;

            double dspC = Math.Cos(jkn.Krt * PAI / 180.0);
            double dspS = Math.Sin(jkn.Krt * PAI / 180.0);
            float z = (float)(jkn.Pz2 - jkn.Pz1);

            double x1, y1, x2, y2;
            // Example with Krt 0, Ksx = Px1, Ksy = Py1, Kdx 10, Kdy 5, Knx 3 and Kny 2: this loop
            // gives lines at x 0, 10 and 20 running from y 0 to 5, and the next loop gives lines
            // at y 0 and 5 running from x 0 to 20.
            for (int i = 0; i < jkn.Knx; i++)
            {
                x1 = jkn.Ksx + i * jkn.Kdx * dspC - jkn.Px1;
                y1 = jkn.Ksy + i * jkn.Kdx * dspS - jkn.Py1;

                x2 = x1 - (jkn.Kny - 1) * jkn.Kdy * dspS;
                y2 = y1 + (jkn.Kny - 1) * jkn.Kdy * dspC;

                // A line of zero length is not stored, for example when Kny is 1 or Kdy is 0 so
                // the offset is zero.
                if (x1 != x2 || y1 != y2)
                {
                    vertices[j] = (float)x1; j++;
                    vertices[j] = (float)y1; j++;
                    vertices[j] = z + 5; j++;

                    vertices[j] = (float)x2; j++;
                    vertices[j] = (float)y2; j++;
                    vertices[j] = z + 5; j++;
                }
            }

            for (int i = 0; i < jkn.Kny; i++)
            {
                x1 = jkn.Ksx - i * jkn.Kdy * dspS - jkn.Px1;
                y1 = jkn.Ksy + i * jkn.Kdy * dspC - jkn.Py1;

                x2 = x1 + (jkn.Knx - 1) * jkn.Kdx * dspC;
                y2 = y1 + (jkn.Knx - 1) * jkn.Kdx * dspS;

                if (x1 != x2 || y1 != y2)
                {
                    vertices[j] = (float)x1; j++;
                    vertices[j] = (float)y1; j++;
                    vertices[j] = z + 5.0f; j++;

                    vertices[j] = (float)x2; j++;
                    vertices[j] = (float)y2; j++;
                    vertices[j] = z + 5.0f; j++;
                }
            }

            // Unlike the line slots, ElementCount[6] counts vertices, two per kept line.
            ElementCount[6] = j / 3;
            if (vertices.Length != j)
            {
                Array.Resize(ref vertices, j);					// vertices配列を実際のサイズの配列に置き換える
            }

            VBOs[6] = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBOs[6]);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

            _shaderGrid = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
            _shaderGrid.Use();

            VAOs[6] = GL.GenVertexArray();
            GL.BindVertexArray(VAOs[6]);

            var vertexLocation = _shaderGrid.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(vertexLocation);
            GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

            _shaderGrid.SetVector3("aColor", new Vector3(1f, 0f, 1f));

            ViewKinds[6] = true;

            viewFlag = true;
            mode = 3;

            vertices = null;
        }

        /// <summary>
        /// Uploads kPn as yellow points in slot 7 on the same plane as the grid, replacing each
        /// point's own z. It returns under the same switch and counts as Draw_Grid, and also when
        /// kPn is empty. Every kPn entry is kept, and viewFlag and mode are not changed.
        /// </summary>
        public void Draw_GridPoint()
        {
            if (jkn.KDispSW == 0) return;
            if (jkn.Knx <= 0) return;
            if (jkn.Kny <= 0) return;
            if (kPn.Count <= 0) return;

            GL.ClearColor(0.0f, 0.0f, 0.0f, 0f);

            vertices = new float[kPn.Count * 3];

            float z = (float)(jkn.Pz2 - jkn.Pz1);

            int j = 0;
            for (int i = 0; i < kPn.Count; i++)
            {
                vertices[j] = (float)(kPn[i].x - jkn.Px1); j++;
                vertices[j] = (float)(kPn[i].y - jkn.Py1); j++;
                vertices[j] = z + 5.0f; j++;
            }

            ElementCount[7] = j / 3;
            if (vertices.Length != j)
            {
                Array.Resize(ref vertices, j);					// vertices配列を実際のサイズの配列に置き換える
            }

            VBOs[7] = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBOs[7]);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

            _shaderGridPoint = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
            _shaderGridPoint.Use();

            VAOs[7] = GL.GenVertexArray();
            GL.BindVertexArray(VAOs[7]);

            var vertexLocation = _shaderGridPoint.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(vertexLocation);
            GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

            _shaderGridPoint.SetVector3("aColor", new Vector3(1f, 1f, 0f));

            ViewKinds[7] = true;
        }

        /// <summary>
        /// Marks the points listed in ktnT, which are indices into sPn. It uploads all sPn
        /// positions flattened onto the grid plane, plus an element buffer holding just those
        /// indices. It uses its own VBODeletePoint, VAODeletePoint and EBODeletePoint fields
        /// instead of a numbered slot, and sets no ViewKinds flag.
        /// </summary>
        public void Draw_DeletePoint(List<int> ktnT)
        {
            if (jkn.LDispSW == 0) return;
            if (ktnT.Count == 0) return;

            GL.ClearColor(0.0f, 0.0f, 0.0f, 0f);

            // Every sPn point is uploaded so each ktnT value can be used unchanged as an index.
            vDeletePoint = new float[sPn.Count * 3];
            int j = 0;

            float z = (float)(jkn.Pz2 - jkn.Pz1);

            for (int i = 0; i < sPn.Count; i++)
            {
                vDeletePoint[j] = (float)(sPn[i].x - jkn.Px1);
                j++;
                vDeletePoint[j] = (float)(sPn[i].y - jkn.Py1);
                j++;
                vDeletePoint[j] = z + 5.0f;
                j++;
            }

            iDeletePoint = new uint[ktnT.Count * 6];
            j = 0;

            // Each ktnT value is copied as it is with no range check, so ktnT must hold valid sPn
            // indices.
            for (int i = 0; i < ktnT.Count; i++)
            {
                iDeletePoint[j] = (uint)ktnT[i];
                j++;
            }

            // ElementCountDP ends as ktnT.Count, and the resize trims the array to that length.
            ElementCountDP = j;
            if (iDeletePoint.Length != j)
            {
                Array.Resize(ref iDeletePoint, j);					// iDeletePoint配列を実際のサイズの配列に置き換える
            }

            VBODeletePoint = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBODeletePoint);
            GL.BufferData(BufferTarget.ArrayBuffer, vDeletePoint.Length * sizeof(float), vDeletePoint, BufferUsageHint.StaticDraw);

            _shaderDeletePoint = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
            _shaderDeletePoint.Use();

            VAODeletePoint = GL.GenVertexArray();
            GL.BindVertexArray(VAODeletePoint);

            var vertexLocation = _shaderDeletePoint.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(vertexLocation);
            GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);

            EBODeletePoint = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, EBODeletePoint);
            GL.BufferData(BufferTarget.ElementArrayBuffer, iDeletePoint.Length * sizeof(uint), iDeletePoint, BufferUsageHint.StaticDraw);

            _shaderDeletePoint.SetVector3("aColor", new Vector3(1f, 1f, 0f));

            viewFlag = true;
            mode = 3;

            // env.mouse_mode changes only when both guards pass; with an empty ktnT or a zero
            // LDispSW it stays as it was.
            env.mouse_mode = 112;

            vDeletePoint = null;
            iDeletePoint = null;

            // Unlike the other Draw_ methods, this one repaints the control itself, so the marks
            // show without the caller refreshing.
            this.glControl1.Refresh();
        }
    }
}
