/*
 * Stand-in for the 3D engine's managed wrapper CTUtilCLR: its camera controller. It holds the
 * camera's position, target, up vector and vertical field of view (degrees), and moves them for
 * mouse input the way a viewer does: Zoom moves the position toward the target, Rotate orbits the
 * position around the target, Trancelate pans position and target together. Nothing is drawn.
 */
using System;
using System.Drawing;

namespace CTUtilCLR
{
    public class CtCameraController
    {
        // Orbit angle for a drag across the whole screen.
        private const double RotatePerScreen = Math.PI;
        // Distance factor for one Zoom step (one wheel notch).
        private const double ZoomPerStep = 0.9;
        // Smallest angle kept between the view direction and the up vector when orbiting.
        private const double MinPoleAngle = 1.0 * Math.PI / 180.0;

        public CtCameraController()
        {
            CameraPosition = new CtVector3D(0f, 10f, -30f);
            CameraTarget = new CtVector3D(0f, 10f, 0f);
            CameraUp = new CtVector3D(0f, 1f, 0f);
            FieldOfView = 45.0;
        }

        public CtVector3D CameraPosition { get; set; }

        public CtVector3D CameraTarget { get; set; }

        public CtVector3D CameraUp { get; set; }

        /// <summary>Vertical field of view in degrees.</summary>
        public double FieldOfView { get; set; }

        /// <summary>
        /// Moves the position toward the target (amount &gt; 0) or away from it (amount &lt; 0):
        /// each unit scales the distance by 0.9, so the target is never reached or passed.
        /// </summary>
        public void Zoom(float amount)
        {
            CtVector3D offset = CameraPosition - CameraTarget;
            CameraPosition = CameraTarget + offset * (float)Math.Pow(ZoomPerStep, amount);
        }

        /// <summary>
        /// Orbits the position around the target for a drag from last to now, as if the scene were
        /// grabbed: a drag to the right moves the camera to its left about the up vector, a drag
        /// down raises it about its right axis; a drag across the whole screen turns by 180
        /// degrees. The camera stops a degree short of looking straight along the up vector.
        /// </summary>
        public void Rotate(Point now, Point last, SizeF screen)
        {
            CtVector3D up = worldUp();
            CtVector3D offset = CameraPosition - CameraTarget;
            float distance = offset.Length;
            if (distance <= 0f)
            {
                return;
            }

            double yaw = -(now.X - last.X) / screenSide(screen.Width) * RotatePerScreen;
            offset = CtMatrix4x4.Mulv3xM4N(offset, CtMatrix4x4.Rotate(up, yaw));

            // Elevation of the position above the plane normal to up, kept inside the poles.
            double elevation = Math.Asin(CtMath.Clamp(offset * up / distance, -1f, 1f));
            double limit = Math.PI / 2.0 - MinPoleAngle;
            double raised = elevation + (now.Y - last.Y) / screenSide(screen.Height) * RotatePerScreen;
            raised = Math.Max(-limit, Math.Min(limit, raised));

            // Turning about right = (target - position) ^ up by a negative angle raises the position.
            CtVector3D right = (CtVector3D.Zero - offset) ^ up;
            offset = CtMatrix4x4.Mulv3xM4N(offset, CtMatrix4x4.Rotate(right, elevation - raised));

            CameraPosition = CameraTarget + offset;
        }

        /// <summary>
        /// Pans position and target together for a drag from last to now, in the view plane, so
        /// that a point at the target's depth follows the mouse.
        /// </summary>
        public void Trancelate(Point now, Point last, SizeF screen)
        {
            CtVector3D offset = CameraPosition - CameraTarget;
            CtVector3D forward = CtVector3D.Zero - offset;
            CtVector3D right = forward ^ worldUp();
            CtVector3D screenUp = right ^ forward;
            right.Normalize();
            screenUp.Normalize();

            double fov = (FieldOfView > 0.0 && FieldOfView < 180.0) ? FieldOfView : 45.0;
            double viewHeight = 2.0 * offset.Length * Math.Tan(fov * Math.PI / 360.0);
            float pixel = (float)(viewHeight / screenSide(screen.Height));

            CtVector3D move = right * (-(now.X - last.X) * pixel) + screenUp * ((now.Y - last.Y) * pixel);
            CameraPosition += move;
            CameraTarget += move;
        }

        public CtCameraController Clone()
        {
            return new CtCameraController
            {
                CameraPosition = CameraPosition,
                CameraTarget = CameraTarget,
                CameraUp = CameraUp,
                FieldOfView = FieldOfView
            };
        }

        private CtVector3D worldUp()
        {
            CtVector3D up = CameraUp;
            up.Normalize();
            return up.Length > 0f ? up : new CtVector3D(0f, 1f, 0f);
        }

        private static double screenSide(float size)
        {
            return size > 0f ? size : 1.0;
        }
    }
}
