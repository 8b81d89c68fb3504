using System;
using System.IO;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace VOL3DPnt {
    /// <summary>
    /// A GL program built from a vertex and a fragment shader file. Paths are relative to the exe's
    /// folder. Each Shader links its own program, so a uniform such as aColor set on one part does
    /// not change another part drawn with the same files.
    /// </summary>
    public class Shader {

        public readonly int Handle;

        public Shader(string vertPath, string fragPath) {
            int vertexShader = Compile(ShaderType.VertexShader, vertPath);
            int fragmentShader = Compile(ShaderType.FragmentShader, fragPath);

            Handle = GL.CreateProgram();
            GL.AttachShader(Handle, vertexShader);
            GL.AttachShader(Handle, fragmentShader);
            GL.LinkProgram(Handle);
            GL.GetProgram(Handle, GetProgramParameterName.LinkStatus, out int status);
            if (status == 0) {
                string log = GL.GetProgramInfoLog(Handle);
                GL.DeleteProgram(Handle);
                throw new Exception($"Linking {vertPath} and {fragPath} failed: {log}");
            }

            // The linked program keeps the compiled code, so the shader objects can go.
            GL.DetachShader(Handle, vertexShader);
            GL.DetachShader(Handle, fragmentShader);
            GL.DeleteShader(vertexShader);
            GL.DeleteShader(fragmentShader);
        }

        private static int Compile(ShaderType type, string path) {
            string fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            int shader = GL.CreateShader(type);
            GL.ShaderSource(shader, File.ReadAllText(fullPath));
            GL.CompileShader(shader);
            GL.GetShader(shader, ShaderParameter.CompileStatus, out int status);
            if (status == 0) {
                string log = GL.GetShaderInfoLog(shader);
                GL.DeleteShader(shader);
                throw new Exception($"Compiling {path} failed: {log}");
            }
            return shader;
        }

        public void Use() {
            GL.UseProgram(Handle);
        }

        public int GetAttribLocation(string attribName) {
            return GL.GetAttribLocation(Handle, attribName);
        }

        /// <summary>
        /// Makes this program current first, because a uniform is set on the program in use.
        /// </summary>
        public void SetVector3(string name, Vector3 data) {
            GL.UseProgram(Handle);
            GL.Uniform3(GL.GetUniformLocation(Handle, name), data);
        }

        /// <summary>
        /// Makes this program current first. The matrix is transposed, because OpenTK's matrices
        /// are row-vector ones and the shaders multiply vec4(aPosition, 1.0) * model * view * projection.
        /// </summary>
        public void SetMatrix4(string name, Matrix4 data) {
            GL.UseProgram(Handle);
            GL.UniformMatrix4(GL.GetUniformLocation(Handle, name), true, ref data);
        }
    }
}
