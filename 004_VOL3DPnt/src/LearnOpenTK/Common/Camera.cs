/*
 * Holds a 3D camera's position, orientation and projection settings and turns them into OpenTK
 * view and projection matrices. Two view modes exist: one looks along the front vector built from
 * pitch and yaw, the other looks from Position at TargetPosition. Move, Zoom and Rotate change
 * Position, TargetPosition, the up and right vectors, and Scale. Zoom and Resize recompute Width
 * and Height from the control size times Scale, and the orthographic projection uses those sizes.
 * ControlWidth, ControlHeight and Scale must be set before panning, zooming, rotating or resizing
 * gives useful results.
 */
using System;
using OpenTK;

namespace LearnOpenTK.Common {
    public class Camera {

        /// <summary>
        /// Sets only the aspect ratio, which only the perspective projection uses.
        /// </summary>
        public Camera(Vector3 position, float aspectRatio) {
            Position = position;
            AspectRatio = aspectRatio;
        }

        /// <summary>
        /// Sets the orthographic extents; Scale and the control size stay zero until assigned.
        /// </summary>
        public Camera(Vector3 position, float width, float height) {
            Position = position;
            Width = width;
            Height = height;
        }

        public Camera(Vector3 position, float width, float height, int controlwidth, int controlheight, float scale) {
            Position = position;
            Width = width;
            Height = height;
            ControlWidth = controlwidth;
            ControlHeight = controlheight;
            Scale = scale;
        }

        public Vector3 Position { get; set; }

        public Vector3 TargetPosition { get; set; }

        public Vector3 TargetPositionZero { get; set; }

        public Vector3 RotateCenterPosition { get; set; }

        /// <summary>
        /// Write-only from outside; read only by GetProjectionMatrix.
        /// </summary>
        public float AspectRatio { private get; set; }

        private Vector3 _front = -Vector3.UnitZ;

        public Vector3 _up = Vector3.UnitY;

        private Vector3 _right = Vector3.UnitX;

        public Vector3 Front => _front;

        public Vector3 Up => _up;

        public Vector3 Right => _right;

        private float _pitch;

        /// <summary>
        /// Starting at -90 degrees makes UpdateVectors yield front (cos0·cos(-π/2), 0,
        /// cos0·sin(-π/2)) = (0, 0, -1), which matches the initial _front.
        /// </summary>
        private float _yaw = -MathHelper.PiOver2;

        private float _fov = MathHelper.PiOver2;

        public float Width;

        public float Height;

        public float Scale;

        public int ControlWidth;

        public int ControlHeight;

        public float Pitch {
            get => MathHelper.RadiansToDegrees(_pitch);
            set {
                // Pitch is limited to ±89 degrees so front never becomes parallel to UnitY;
                // otherwise the cross product in UpdateVectors would be zero and normalising it
                // would fail.
                var angle = MathHelper.Clamp(value, -89f, 89f);
                _pitch = MathHelper.DegreesToRadians(angle);
                UpdateVectors();
            }
        }

        public float Yaw {
            get => MathHelper.RadiansToDegrees(_yaw);
            set {
                _yaw = MathHelper.DegreesToRadians(value);
                UpdateVectors();
            }
        }

        public float Fov {
            get => MathHelper.RadiansToDegrees(_fov);
            set {
                // Only the projection reads the field of view, so the direction vectors are not
                // recomputed here.
                var angle = MathHelper.Clamp(value, 1f, 90f);
                _fov = MathHelper.DegreesToRadians(angle);

            }
        }

        public Matrix4 GetViewMatrix() {

            // Looks one unit along _front, so only the direction matters, not a stored target.
            return Matrix4.LookAt(Position, Position + _front, _up);
        }

        public Matrix4 GetViewMatrix2() {

            // Rotates around TargetPosition, which Move, Zoom and Rotate keep in step with
            // Position.
            return Matrix4.LookAt(Position, TargetPosition, _up);
        }

        public Matrix4 GetProjectionMatrix() {
            return Matrix4.CreatePerspectiveFieldOfView(_fov, AspectRatio, 0.01f, 100f);
        }

        public Matrix4 GetProjectionMatrix2() {
            return Matrix4.CreateOrthographic(Width, Height, 0.1f, 10000.0f);
        }

        /// <summary>
        /// Rebuilds front from the spherical angles, then derives right from front × world Y and up
        /// from right × front, so all three stay orthonormal.
        /// </summary>
        private void UpdateVectors() {
            _front.X = (float)(Math.Cos(_pitch) * Math.Cos(_yaw));
            _front.Y = (float)Math.Sin(_pitch);
            _front.Z = (float)(Math.Cos(_pitch) * Math.Sin(_yaw));

            _front = Vector3.Normalize(_front);
            _right = Vector3.Normalize(Vector3.Cross(_front, Vector3.UnitY));
            _up = Vector3.Normalize(Vector3.Cross(_right, _front));
        }

        public void SetVectors() {

            _front = -Vector3.UnitZ;
            _up = Vector3.UnitY;
            _right = Vector3.UnitX;
        }
        /// <summary>
        /// Looks along +Y with +Z up; a later Pitch or Yaw assignment replaces these vectors with
        /// ones built from the angles.
        /// </summary>
        public void SetVectors2() {

            _front = Vector3.UnitY;

            _up = Vector3.UnitZ;
            _right = Vector3.UnitX;
        }






        /// <summary>
        /// Pans by moving Position and TargetPosition by the same offset, so the view direction is
        /// kept. Mode 0 uses the stored _right and _up. Any other mode takes the camera's right
        /// (M11, M21, M31) and up (M12, M22, M32) from the LookAt matrix. Delta.X is negated, so a
        /// drag to the right moves the camera left. Multiplying by Scale turns pixels into world
        /// units.
        /// </summary>
        public void Move(Vector2 Delta, int SW) {
            float dx, dy, dz;
            if (SW == 0) {
                dx = -_right.X * Delta.X + _up.X * Delta.Y;
                dy = -_right.Y * Delta.X + _up.Y * Delta.Y;
                dz = -_right.Z * Delta.X + _up.Z * Delta.Y;

                Position = new Vector3(
                    Position.X + dx * Scale,
                    Position.Y + dy * Scale,
                    Position.Z + dz * Scale
                        );
                TargetPosition = new Vector3(
                    TargetPosition.X + dx * Scale,
                    TargetPosition.Y + dy * Scale,
                    TargetPosition.Z + dz * Scale
                        );
            } else {
                Matrix4 viewMatrix = GetViewMatrix2();
                dx = -viewMatrix.M11 * Delta.X + viewMatrix.M12 * Delta.Y;
                dy = -viewMatrix.M21 * Delta.X + viewMatrix.M22 * Delta.Y;
                dz = -viewMatrix.M31 * Delta.X + viewMatrix.M32 * Delta.Y;
                Position = new Vector3(
                    Position.X + dx * Scale,
                    Position.Y + dy * Scale,
                    Position.Z + dz * Scale
                        );
                TargetPosition = new Vector3(
                    TargetPosition.X + dx * Scale,
                    TargetPosition.Y + dy * Scale,
                    TargetPosition.Z + dz * Scale
                        );
            }
        }

        public void Zoom(int Delta, Vector2 Mouse, int SW) {
            Vector2 dp = Vector2.Zero;
            // ControlWidth / 2 is integer division, so for a width of 801 the centre is 400.
            dp.X = (Mouse.X - ControlWidth / 2) * 0.1f;
            dp.Y = (Mouse.Y - ControlHeight / 2) * 0.1f;

            // For example, a width of 800, Mouse.X of 600 and Width of 8 give (600−400)·0.1 = 20,
            // then 20/400 = 0.05, then 4·0.05 = 0.2 world units.
            dp.X = (dp.X) / (ControlWidth / 2);
            dp.Y = (dp.Y) / (ControlHeight / 2);
            dp.X = (Width / 2.0f) * dp.X;
            dp.Y = (Height / 2.0f) * dp.Y;
            // A positive Delta divides Scale by 1.1 and moves toward the cursor offset; otherwise
            // Scale grows by 1.1 and the shift is reversed. Mode 0 moves only Position, in world X
            // and Y; the Y offset is subtracted. The other mode moves both Position and
            // TargetPosition along the view's right and up axes.
            if (SW == 0) {
                if (Delta > 0) {
                    Scale = Scale / 1.1f;
                    Position = new Vector3(
                        Position.X + dp.X,
                        Position.Y - dp.Y,
                        Position.Z
                            );

                } else {
                    Scale = Scale * 1.1f;
                    Position = new Vector3(
                        Position.X - dp.X,
                        Position.Y + dp.Y,
                        Position.Z
                            );
                }
            } else {
                float dx, dy, dz;
                Matrix4 viewMatrix = GetViewMatrix2();
                if (Delta > 0) {
                    Scale = Scale / 1.1f;
                    dx = viewMatrix.M11 * dp.X - viewMatrix.M12 * dp.Y;
                    dy = viewMatrix.M21 * dp.X - viewMatrix.M22 * dp.Y;
                    dz = viewMatrix.M31 * dp.X - viewMatrix.M32 * dp.Y;
                    Position = new Vector3(
                        Position.X + dx,
                        Position.Y + dy,
                        Position.Z + dz
                            );
                    TargetPosition = new Vector3(
                        TargetPosition.X + dx,
                        TargetPosition.Y + dy,
                        TargetPosition.Z + dz
                            );
                } else {
                    Scale = Scale * 1.1f;
                    dx = -viewMatrix.M11 * dp.X + viewMatrix.M12 * dp.Y;
                    dy = -viewMatrix.M21 * dp.X + viewMatrix.M22 * dp.Y;
                    dz = -viewMatrix.M31 * dp.X + viewMatrix.M32 * dp.Y;
                    Position = new Vector3(
                        Position.X + dx,
                        Position.Y + dy,
                        Position.Z + dz
                            );
                    TargetPosition = new Vector3(
                        TargetPosition.X + dx,
                        TargetPosition.Y + dy,
                        TargetPosition.Z + dz
                            );
                }

            }

            // These become the orthographic extents, so a smaller Scale shows a smaller world
            // area.
            Width = ControlWidth * Scale;
            Height = ControlHeight * Scale;

        }

        public void Rotate(Vector2 Delta) {

            // A drag across the full control width turns the camera 2π about world Z, and a drag
            // over the full height tilts it 2π about the camera's right axis.
            var angle_z = -(float)(2.0 * Math.PI * Delta.X / ControlWidth);
            var angle_x = -(float)(2.0 * Math.PI * Delta.Y / ControlHeight);


            Vector3 right;
            Matrix4 View = GetViewMatrix2();
            right.X = View.M11;
            right.Y = View.M21;
            right.Z = View.M31;

            Quaternion tilt = OpenTK.Quaternion.FromAxisAngle(right, angle_x);
            // In the product, the tilt is applied first and the Z turn second.
            Quaternion rotation = OpenTK.Quaternion.Multiply(Quaternion.FromAxisAngle(new Vector3(0, 0, 1), angle_z), tilt);




            Vector3 pos = RotateCenterPosition;
            // Shift to RotateCenterPosition, rotate, shift back; _up and _right are directions and
            // are only rotated.
            Vector3 vPosition0 = OpenTK.Vector3.Transform(Position - pos, rotation);
            vPosition0 = OpenTK.Vector3.Add(pos, vPosition0);
            Vector3 vTarget0 = OpenTK.Vector3.Transform(TargetPosition - pos, rotation);
            vTarget0 = OpenTK.Vector3.Add(pos, vTarget0);
            Vector3 vUp0 = OpenTK.Vector3.Transform(_up, rotation);

            Position = vPosition0;
            TargetPosition = vTarget0;
            _up = vUp0;
            _right = OpenTK.Vector3.Transform(right, rotation);

        }

        public void Resize() {

            // The cast makes the division floating-point, so 800 by 600 gives 1.333 rather than 1.
            AspectRatio = (float)ControlWidth / ControlHeight;
            Width = ControlWidth * Scale;
            Height = ControlHeight * Scale;


        }

    }

}
