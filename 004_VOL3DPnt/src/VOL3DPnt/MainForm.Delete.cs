/*
 * Rectangle deletion in MainForm. Each point in sPn is projected to screen pixels with the current
 * camera, then tested against the mouse rectangle held in env. Before deleting, DeletePointRect
 * and DeleteLineRect highlight the matches and ask for confirmation. Both then reset their
 * highlight count, end the mouse mode and redraw.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace VOL3DPnt {
    public partial class MainForm : Form {
        //--- 点が画面上の矩形（env.msx,msy - mex,mey）に入るか ---
        private bool InRect(Point p) {
            // The point is shifted by Px1, Py1 and Pz1 before projection, matching the coordinates
            // used for the vertex buffers. It is then taken from clip space to normalized
            // coordinates and on to pixels, with y flipped so that it grows downward. For example,
            // X/W = 0 maps to half the control width. Min and Max accept a rectangle dragged in
            // any direction.
            Matrix4 view = Dmode > 0 ? _camera.GetViewMatrix2() : _camera.GetViewMatrix();
            Vector4 c = Vector4.Transform(new Vector4((float)(p.x - jkn.Px1), (float)(p.y - jkn.Py1), (float)(p.z - jkn.Pz1), 1f), view * _camera.GetProjectionMatrix2());
            double sx = (c.X / c.W + 1) / 2 * glControl1.ClientSize.Width;
            double sy = (1 - c.Y / c.W) / 2 * glControl1.ClientSize.Height;
            return sx >= Math.Min(env.msx, env.mex) && sx <= Math.Max(env.msx, env.mex)
                && sy >= Math.Min(env.msy, env.mey) && sy <= Math.Max(env.msy, env.mey);
        }

        //--- 点の削除：矩形内の点を示し、確認して削除（n = -1）---
        public void DeletePointRect() {
            List<int> ktnT = new List<int>();
            for (int i = 0; i < sPn.Count; i++) {
                // Points already marked n = −1 are skipped.
                if (sPn[i].n >= 0 && InRect(sPn[i])) ktnT.Add(i);
            }
            if (ktnT.Count > 0) {
                Draw_DeletePoint(ktnT);
                if (MessageDisp(ktnT.Count.ToString() + " 点を削除しますか？", "点の削除", 0) == 0) {
                    foreach (int i in ktnT) {
                        // Points are marked with n = −1, not removed. This keeps sPn indexes,
                        // which sLn's p1 and p2 refer to, unchanged.
                        sPn[i].n = -1;
                    }
                    env.vdtch = 1;
                }
            }
            // The highlight count is cleared whether or not the deletion was confirmed.
            ElementCountDP = 0;
            EndMouseMode();
            ScreenDisp();
        }

        //--- 指定線の削除：矩形内の指定線を示し、確認して削除 ---
        public void DeleteLineRect() {
            List<int> ktnT = new List<int>();
            for (int i = 0; i < sLn.Count; i++) {
                // Lines with an endpoint index outside sPn are skipped. A line is selected only
                // when both of its ends are inside the rectangle.
                if (sLn[i].p1 >= 0 && sLn[i].p1 < sPn.Count && sLn[i].p2 >= 0 && sLn[i].p2 < sPn.Count
                    && InRect(sPn[sLn[i].p1]) && InRect(sPn[sLn[i].p2])) ktnT.Add(i);
            }
            if (ktnT.Count > 0) {
                Draw_DeleteLine(ktnT);
                if (MessageDisp(ktnT.Count.ToString() + " 本の指定線を削除しますか？", "指定線の削除", 0) == 0) {
                    // ktnT is ascending, so removing from the end keeps the indexes still to be
                    // removed valid.
                    for (int k = ktnT.Count - 1; k >= 0; k--) {
                        sLn.RemoveAt(ktnT[k]);
                    }
                    env.vdtch = 1;
                }
            }
            ElementCountDL = 0;
            EndMouseMode();
            ScreenDisp();
        }

        //--- 削除する指定線の表示（Draw_DeletePoint の線版）---
        public void Draw_DeleteLine(List<int> ktnT) {
            // Every point is uploaded, so that the index buffer can use sPn indexes directly. Each
            // point is lifted to Pz2 − Pz1 + 5, above the top of the point range.
            vDeleteLine = new float[sPn.Count * 3];
            int j = 0;
            float z = (float)(jkn.Pz2 - jkn.Pz1);
            for (int i = 0; i < sPn.Count; i++) {
                vDeleteLine[j] = (float)(sPn[i].x - jkn.Px1); j++;
                vDeleteLine[j] = (float)(sPn[i].y - jkn.Py1); j++;
                vDeleteLine[j] = z + 5.0f; j++;
            }
            iDeleteLine = new uint[ktnT.Count * 2];
            j = 0;
            for (int i = 0; i < ktnT.Count; i++) {
                iDeleteLine[j] = (uint)sLn[ktnT[i]].p1; j++;
                iDeleteLine[j] = (uint)sLn[ktnT[i]].p2; j++;
            }
            ElementCountDL = j;

            VBODeleteLine = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VBODeleteLine);
            GL.BufferData(BufferTarget.ArrayBuffer, vDeleteLine.Length * sizeof(float), vDeleteLine, BufferUsageHint.StaticDraw);
            _shaderDeleteLine = new Shader("Shaders/shader_OneColor.vert", "Shaders/shader.frag");
            _shaderDeleteLine.Use();
            VAODeleteLine = GL.GenVertexArray();
            GL.BindVertexArray(VAODeleteLine);
            var vertexLocation = _shaderDeleteLine.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(vertexLocation);
            GL.VertexAttribPointer(vertexLocation, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);
            EBODeleteLine = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, EBODeleteLine);
            GL.BufferData(BufferTarget.ElementArrayBuffer, iDeleteLine.Length * sizeof(uint), iDeleteLine, BufferUsageHint.StaticDraw);
            // The selected lines are drawn in one colour, yellow.
            _shaderDeleteLine.SetVector3("aColor", new Vector3(1f, 1f, 0f));

            env.mouse_mode = 102;
            // BufferData has already copied the arrays to the GPU, so the CPU copies are dropped.
            vDeleteLine = null;
            iDeleteLine = null;
            glControl1.Refresh();
        }
    }
}
