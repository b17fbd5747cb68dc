/*
 * Tests the camera works that drive a CtCameraController from a dance model. They cover
 * auto-tracing works that ease the target toward a bone, a linear work that moves the camera over
 * a number of beats, and a keyframe-based parameter work. Cw builds stub models whose whole body
 * is shifted, so bone positions are known numbers, and it compares vectors to three decimals. Each
 * test activates a work on a model, then calls CameraMotionUpdate, the preview or the mouse
 * handlers. It then checks the controller or the keyframe that editing writes back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.CameraWork;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Stubs;
using Xunit;

namespace Lanrovia.Common.Tests.CameraWork
{
    internal static class Cw
    {
        // A model whose whole body is shifted by (x, y, z): Hips (0,10,0), Chest2 (0,12,0), Head (0,15,0) at rest.
        public static StubDanceModel Model(float x, float y, float z)
        {
            var m = new StubDanceModel();
            Move(m, x, y, z);
            return m;
        }

        /// <summary>
        /// An empty pose carries only the body position, so every bone moves by (x, y, z);
        /// UpdateMatrices follows SetPose so the works read the moved bones.
        /// </summary>
        public static void Move(StubDanceModel m, float x, float y, float z)
        {
            m.SetPose(new DancePose(new string[0], new BoneState[0], new string[0], new SkinState[0], new CtVector3D(x, y, z)));
            m.UpdateMatrices();
        }

        /// <summary>
        /// Three decimals is the precision the rounded expectations, such as 3.8268, depend on.
        /// </summary>
        public static void Near(float x, float y, float z, CtVector3D v)
        {
            Assert.Equal(x, v.X, 3);
            Assert.Equal(y, v.Y, 3);
            Assert.Equal(z, v.Z, 3);
        }

        // A keyframe on Hips, camera position relative to the target, target on the bone.
        public static CameraWorkParameter Key(float px, float py, float pz, double fov, CameraParameterInterpolateType type)
        {
            return new CameraWorkParameter { TargetBoneName = "Hips", Position = new CtVector3D(px, py, pz), Up = new CtVector3D(0, 1, 0),
                FieldOfView = fov, InterpolateType = type, SoftAutoTraceLevel = 1 };
        }

        public static MouseEventArgs Mouse(MouseButtons b, int x, int y, int delta = 0)
        {
            return new MouseEventArgs(b, 1, x, y, delta);
        }
    }

    public class CameraWorkTests
    {
        /// <summary>
        /// The preview test expects this unnamed type to give the straight-line result (2.5, -7.5,
        /// fov 35), so the keyframe tests use it as plain linear interpolation.
        /// </summary>
        private const CameraParameterInterpolateType Linear = (CameraParameterInterpolateType)99; // a type no branch names

        /// <summary>
        /// Activation puts the target at (2, activeY, 3) and keeps the default (0,0,-30) offset,
        /// hence z -27; activeY is the Chest2 height 12, or 10 for the mini-character work with
        /// height locked. After Chest2 moves to (17,27,3) the expectations fit a step of one
        /// delay-th of the gap: delay 5 gives x = 2 + 15/5 = 5 with y locked at 12, delay 15 gives
        /// x = 3 and y = 12 + 15/15 = 13. The mini-character rows fit the same step of 15 and never
        /// set TraceDelay.
        /// </summary>
        [Theory]
        [InlineData(false, true, 5f, 12f, 5f, 12f)]
        [InlineData(false, false, 15f, 12f, 3f, 13f)]
        [InlineData(true, true, 15f, 10f, 3f, 10f)]
        [InlineData(true, false, 15f, 12f, 3f, 13f)]
        public void AutoTraceEasesTargetToBoneKeepingOffset(bool miniChar, bool lockHeight, float delay, float activeY, float x, float y)
        {
            var cam = new CtCameraController(); // target (0,10,0), position (0,10,-30)
            AbstractCameraWork work = miniChar
                ? (AbstractCameraWork)new AutoTraceCameraWorkForMiniChar(cam) { IsLockCameraHeight = lockHeight }
                : new AutoTraceCameraWork(cam) { IsLockCameraHeight = lockHeight, TraceDelay = delay };
            var model = Cw.Model(2, 0, 3);

            work.CameraWorkActivate(model);
            Cw.Near(2, activeY, 3, cam.CameraTarget);
            Cw.Near(2, activeY, -27, cam.CameraPosition);

            Cw.Move(model, 17, 15, 3); // Chest2 at (17,27,3)
            work.CameraMotionUpdate(model, new CameraMotionArgs());
            Cw.Near(x, y, 3, cam.CameraTarget);
            Cw.Near(x, y, -27, cam.CameraPosition);

            // The manual raise of 4 must survive deactivation: reactivating on a model at the
            // origin expects offset (0,4,-30), not the default.
            cam.CameraPosition += new CtVector3D(0, 4, 0);
            work.CameraWorkDisctivate(model);
            work.CameraWorkActivate(Cw.Model(0, 0, 0));
            Cw.Near(0, 4, -30, cam.CameraPosition - cam.CameraTarget);
        }

        /// <summary>
        /// After the body moves 45 along x the target only reaches x 5, easing rather than jumping.
        /// At beat 8 the position is the midpoint (10,20,-25) of the two ends with only the
        /// target's z of 6 added, giving -19; at beat 16 it is the end (50,30,-40) shifted the same
        /// way to z -34.
        /// </summary>
        [Fact]
        public void LinearWorkMovesCameraOverItsBeatsWhileTargetEasesToBone()
        {
            var cam = new CtCameraController();
            var work = new LinearCameraWork(cam); // Head, (-30,10,-10) to (50,30,-40) over 16 beats
            var model = Cw.Model(4, 0, 6);

            work.CameraWorkActivate(model);
            Cw.Near(4, 10, 6, cam.CameraTarget);

            Cw.Move(model, 49, 0, 6);
            work.CameraMotionUpdate(model, new CameraMotionArgs { BeatTime = 8 });
            Cw.Near(5, 10, 6, cam.CameraTarget);
            Cw.Near(10, 20, -19, cam.CameraPosition);
            work.CameraMotionUpdate(model, new CameraMotionArgs { BeatTime = 16 });
            Cw.Near(50, 30, -34, cam.CameraPosition);
        }

        /// <summary>
        /// Keys are added out of frame order, yet GetParameter(0) has frame 0, so the work keeps
        /// them sorted by frame. Beat 2 expects a quarter of the way between keys: (2.5, 10, -7.5)
        /// and fov 30 + 0.25 * 20 = 35. Beat 16 lies past the last key and holds it, while the
        /// music fraction 0.5 with LerpWithMusicTime set gives the halfway point (5,10,-5).
        /// </summary>
        [Fact]
        public void ParameterWorkGivesCameraForBeatTimeFromKeyframes()
        {
            var cam = new CtCameraController();
            var work = new ParameterCameraWork(cam);
            work.AddParameter(Cw.Key(10, 0, 0, 50, Linear), 1);
            work.AddParameter(Cw.Key(0, 0, -10, 30, Linear), 0);
            var model = Cw.Model(0, 0, 0);

            work.CameraWorkActivate(model);
            Assert.Equal(0, work.GetParameter(0).FrameNumber);
            Cw.Near(0, 10, 0, cam.CameraTarget);
            Cw.Near(0, 10, -10, cam.CameraPosition);

            work.CameraMotionUpdate(model, new CameraMotionArgs { BeatTime = 2 });
            Cw.Near(2.5f, 10, -7.5f, cam.CameraPosition);
            Assert.Equal(35, cam.FieldOfView, 3);
            work.CameraMotionUpdate(model, new CameraMotionArgs { BeatTime = 16 });
            Cw.Near(10, 10, 0, cam.CameraPosition);
            work.LerpWithMusicTime = true;
            work.CameraMotionUpdate(model, new CameraMotionArgs { BeatTime = 16, LerpPostionWithMusicTime = 0.5 });
            Cw.Near(5, 10, -5, cam.CameraPosition);
        }

        /// <summary>
        /// Each row interpolates (0,0,-10, fov 30) to (10,0,0, fov 50) at beat 2. None holds the
        /// first key; the other rows use fractions 0.25, 0.11 and 0.1875 for both position and fov
        /// (30 + 0.11 * 20 = 32.2). LinerRotation keeps radius 10 and turns a quarter of the 90
        /// degrees between keys, giving (10 sin 22.5°, -10 cos 22.5°), with fov linear at 35.
        /// </summary>
        [Theory]
        [InlineData(CameraParameterInterpolateType.None, 0f, -10f, 30)]
        [InlineData(Linear, 2.5f, -7.5f, 35)]
        [InlineData(CameraParameterInterpolateType.SlowInSlowOut, 1.1f, -8.9f, 32.2)]
        [InlineData(CameraParameterInterpolateType.LinerRotation, 3.8268f, -9.2388f, 35)]
        [InlineData(CameraParameterInterpolateType.Smooth, 1.875f, -8.125f, 33.75)]
        public void PreviewInterpolatesKeyframesByType(CameraParameterInterpolateType type, float x, float z, double fov)
        {
            var cam = new CtCameraController();
            var work = new ParameterCameraWork(cam);
            work.AddParameter(Cw.Key(0, 0, -10, 30, type), 0);
            work.AddParameter(Cw.Key(10, 0, 0, 50, type), 1);

            CtCameraController preview = work.GetPreviewCameraControler(Cw.Model(0, 0, 0), new CameraMotionArgs { BeatTime = 2 });

            Cw.Near(x, 10, z, preview.CameraPosition);
            Cw.Near(0, 10, 0, preview.CameraTarget);
            Assert.Equal(fov, preview.FieldOfView, 3);
            // The preview uses its own controller, so the live camera keeps its default position.
            Cw.Near(0, 10, -30, cam.CameraPosition);
        }

        /// <summary>
        /// Y of target and position is absolute, X and Z relative. With Hips at (4,10,0) the target
        /// is (5, 20, 0) and the position adds relative x and z to it but takes y 5 as is, giving
        /// (5,5,-10). Moving Hips to x 8 puts the full target at x 9; level 0.5 moves it halfway
        /// from 5, to 7, and the position follows.
        /// </summary>
        [Fact]
        public void ParameterWorkMixesRelativeAndAbsoluteAxesAndTracesTargetSoftly()
        {
            var cam = new CtCameraController();
            var work = new ParameterCameraWork(cam);
            var key = Cw.Key(0, 5, -10, 45, Linear);
            key.Target = new CtVector3D(1, 20, 0);
            key.TargetCoordinateMode[1] = CameraParameterCoordinateMode.Absolute;
            key.PositionCoordinateMode[1] = CameraParameterCoordinateMode.Absolute;
            key.SoftAutoTraceLevel = 0.5f;
            work.AddParameter(key, 0);
            var model = Cw.Model(4, 0, 0); // Hips (4,10,0)

            work.CameraWorkActivate(model);
            Cw.Near(5, 20, 0, cam.CameraTarget);
            Cw.Near(5, 5, -10, cam.CameraPosition);

            Cw.Move(model, 8, 0, 0);
            work.CameraMotionUpdate(model, new CameraMotionArgs { BeatTime = 1 });
            Cw.Near(7, 20, 0, cam.CameraTarget);
            Cw.Near(7, 5, -10, cam.CameraPosition);
        }

        /// <summary>
        /// Right-drag orbits at distance 10, middle-drag pans target and camera together, and a
        /// left-and-right drag or the wheel changes the distance. After each gesture, written
        /// checks that the key holds the camera: relative keys store the target less the Hips
        /// height 10 and the position as its offset from the target, absolute keys store both
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MouseEditingOrbitsPansAndZoomsIntoKeyframe(bool absolute)
        {
            var cam = new CtCameraController();
            var work = new ParameterCameraWork(cam);
            var key = Cw.Key(0, absolute ? 10 : 0, -10, 45, Linear);
            if (absolute)
            {
                key.Target = new CtVector3D(0, 10, 0);
                key.SetPositionCoordinateMode(CameraParameterCoordinateMode.Absolute);
                key.SetTargetCoordinateMode(CameraParameterCoordinateMode.Absolute);
            }
            work.AddParameter(key, 0);
            work.CameraWorkActivate(Cw.Model(0, 0, 0)); // camera target (0,10,0), position (0,10,-10)
            var screen = new SizeF(100, 100);
            Action written = () =>
            {
                Cw.Near(cam.CameraTarget.X, cam.CameraTarget.Y - (absolute ? 0 : 10), cam.CameraTarget.Z, key.Target);
                CtVector3D pos = absolute ? cam.CameraPosition : cam.CameraPosition - cam.CameraTarget;
                Cw.Near(pos.X, pos.Y, pos.Z, key.Position);
            };

            work.EditParameterMouseDown(Cw.Mouse(MouseButtons.Right, 10, 50), screen, key);
            Assert.True(work.EditParameterMouseMove(Cw.Mouse(MouseButtons.Right, 60, 50), screen, key));
            work.EditParameterMouseUp(Cw.Mouse(MouseButtons.None, 60, 50), screen, key);
            Cw.Near(0, 10, 0, cam.CameraTarget);
            Assert.Equal(10, (cam.CameraPosition - cam.CameraTarget).Length, 3);
            Assert.True(cam.CameraPosition.Z > -9);
            written();

            CtVector3D offset = cam.CameraPosition - cam.CameraTarget;
            work.EditParameterMouseDown(Cw.Mouse(MouseButtons.Middle, 50, 50), screen, key);
            work.EditParameterMouseMove(Cw.Mouse(MouseButtons.Middle, 70, 40), screen, key);
            work.EditParameterMouseUp(Cw.Mouse(MouseButtons.None, 70, 40), screen, key);
            Assert.True((cam.CameraTarget - new CtVector3D(0, 10, 0)).Length > 1);
            Cw.Near(offset.X, offset.Y, offset.Z, cam.CameraPosition - cam.CameraTarget);
            written();

            CtVector3D target = cam.CameraTarget;
            work.EditParameterMouseDown(Cw.Mouse(MouseButtons.Left | MouseButtons.Right, 50, 50), screen, key);
            work.EditParameterMouseMove(Cw.Mouse(MouseButtons.Left | MouseButtons.Right, 50, 72), screen, key);
            // A 22-pixel downward drag moves the camera away and a wheel delta of 360 brings it
            // nearer than 10, both along the line to the unchanged target.
            Assert.True((cam.CameraPosition - cam.CameraTarget).Length > 10.5f);
            work.EditParameterMouseWheel(Cw.Mouse(MouseButtons.None, 50, 50, 360), screen, key);
            Assert.True((cam.CameraPosition - cam.CameraTarget).Length < 10);
            Cw.Near(target.X, target.Y, target.Z, cam.CameraTarget);
            written();
        }

        /// <summary>
        /// Dragging up 50 pixels would orbit the camera below the ground; the expected Y of exactly
        /// 0 shows it stops there. After MouseUp a buttonless move returns false and leaves the
        /// camera still.
        /// </summary>
        [Fact]
        public void MouseOrbitStopsCameraAtGroundAndEndsOnMouseUp()
        {
            var cam = new CtCameraController { CameraPosition = new CtVector3D(0, 1, -10), CameraTarget = new CtVector3D(0, 1, 0) };
            var work = new AutoTraceCameraWork(cam);
            var screen = new SizeF(100, 100);

            work.MouseDown(Cw.Mouse(MouseButtons.Right, 50, 50), screen);
            Assert.True(work.MouseMove(Cw.Mouse(MouseButtons.Right, 50, 0), screen));
            Assert.Equal(0, cam.CameraPosition.Y);
            work.MouseUp(Cw.Mouse(MouseButtons.None, 50, 0), screen);
            CtVector3D pos = cam.CameraPosition;
            Assert.False(work.MouseMove(Cw.Mouse(MouseButtons.None, 90, 90), screen));
            Cw.Near(pos.X, pos.Y, pos.Z, cam.CameraPosition);
        }

        /// <summary>
        /// During a drag, CameraMotionUpdate leaves the camera where the drag put it. Of these rows
        /// only the controllable single-key one writes: the orbit moves key 0's z more than 1 from
        /// -10, and a wheel delta of 120 shortens its position from length 10 to 9.
        /// </summary>
        [Theory]
        [InlineData(true, 1, true)]
        [InlineData(false, 1, false)]
        [InlineData(true, 2, false)]
        public void MouseOnParameterWorkHoldsCameraAndWritesOnlySingleControllableKey(bool controllable, int keys, bool writes)
        {
            var cam = new CtCameraController();
            var work = new ParameterCameraWork(cam) { IsParamControllable = controllable };
            for (int i = 0; i < keys; i++)
            {
                work.AddParameter(Cw.Key(0, 0, -10, 45, Linear), i);
            }
            var model = Cw.Model(0, 0, 0);
            work.CameraWorkActivate(model);
            work.CameraMotionUpdate(model, new CameraMotionArgs { BeatTime = 0 });
            var screen = new SizeF(100, 100);

            work.MouseDown(Cw.Mouse(MouseButtons.Right, 10, 50), screen);
            work.MouseMove(Cw.Mouse(MouseButtons.Right, 60, 50), screen);
            CtVector3D pos = cam.CameraPosition;
            work.CameraMotionUpdate(model, new CameraMotionArgs { BeatTime = 0 });
            Cw.Near(pos.X, pos.Y, pos.Z, cam.CameraPosition);
            Assert.Equal(writes, work.MouseUp(Cw.Mouse(MouseButtons.None, 60, 50), screen));
            Assert.Equal(writes, Math.Abs(work.GetParameter(0).Position.Z + 10) > 1);

            Assert.Equal(writes, work.MouseWheel(Cw.Mouse(MouseButtons.None, 60, 50, 120), screen));
            Assert.Equal(writes ? 9 : 10, work.GetParameter(0).Position.Length, 3);
        }
    }
}
