// Stand-in for OpenTK.GLControl, which NuGet does not serve (only the OpenTK 2.0.0 package, without
// GLControl). A hidden OpenTK.NativeWindow carries a GL 3.3 core context made at construction and
// left current. The program's Paint handler draws into a framebuffer object the size of ClientSize;
// SwapBuffers reads it back into Frame, which OnPaint then draws on the control. DrawToBitmap on the
// control shows the rendered picture; under Mono a form's DrawToBitmap leaves out its child controls,
// so read the control's own DrawToBitmap or Frame.
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace OpenTK {
    public class GLControl : UserControl {

        private readonly NativeWindow _window;

        private readonly GraphicsContext _context;

        private int _fbo;

        private int _colorBuffer;

        private int _depthBuffer;

        private Size _fboSize;

        /// <summary>
        /// The last frame finished by SwapBuffers, top row first; null before the first one.
        /// </summary>
        public Bitmap Frame { get; private set; }

        public GLControl() {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            _window = new NativeWindow { Visible = false };
            _context = new GraphicsContext(GraphicsMode.Default, _window.WindowInfo, 3, 3, GraphicsContextFlags.ForwardCompatible);
            _context.MakeCurrent(_window.WindowInfo);
            _context.LoadAll();
            BindFramebuffer();
        }

        public void MakeCurrent() {
            _context.MakeCurrent(_window.WindowInfo);
        }

        /// <summary>
        /// Finishes the frame: reads the framebuffer object into Frame, flipping the rows.
        /// </summary>
        public void SwapBuffers() {
            MakeCurrent();
            BindFramebuffer();
            int w = _fboSize.Width;
            int h = _fboSize.Height;
            var bitmap = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var pixels = new byte[w * h * 4];
            GL.ReadPixels(0, 0, w, h, PixelFormat.Bgra, PixelType.UnsignedByte, pixels);
            // Alpha is forced opaque, so a clear colour with alpha 0 still shows as that colour.
            for (int i = 3; i < pixels.Length; i += 4) {
                pixels[i] = 255;
            }
            // GL rows run bottom-up, the bitmap's top-down.
            for (int y = 0; y < h; y++) {
                System.Runtime.InteropServices.Marshal.Copy(pixels, (h - 1 - y) * w * 4, data.Scan0 + y * data.Stride, w * 4);
            }
            bitmap.UnlockBits(data);
            Frame?.Dispose();
            Frame = bitmap;
        }

        /// <summary>
        /// Once a frame exists it covers the whole control, so the background is not erased under it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
            if (Frame == null) {
                base.OnPaintBackground(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            MakeCurrent();
            BindFramebuffer();
            GL.Viewport(0, 0, _fboSize.Width, _fboSize.Height);
            base.OnPaint(e);
            if (Frame != null) {
                e.Graphics.DrawImageUnscaled(Frame, 0, 0);
            }
        }

        /// <summary>
        /// Binds the framebuffer object, first re-making its buffers if ClientSize has changed.
        /// </summary>
        private void BindFramebuffer() {
            var size = new Size(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height));
            if (_fbo != 0 && size == _fboSize) {
                GL.BindFramebuffer(FramebufferTarget.Framebuffer, _fbo);
                return;
            }
            if (_fbo == 0) {
                _fbo = GL.GenFramebuffer();
                _colorBuffer = GL.GenRenderbuffer();
                _depthBuffer = GL.GenRenderbuffer();
            }
            _fboSize = size;
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, _colorBuffer);
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Rgba8, size.Width, size.Height);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, _depthBuffer);
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.DepthComponent24, size.Width, size.Height);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, _fbo);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, RenderbufferTarget.Renderbuffer, _colorBuffer);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthAttachment, RenderbufferTarget.Renderbuffer, _depthBuffer);
            GL.Viewport(0, 0, size.Width, size.Height);
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                Frame?.Dispose();
                _context.Dispose();
                _window.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
