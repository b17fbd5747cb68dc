/*
 * Drives a camera from keyframe parameters kept sorted by FrameNumber. Each CameraMotionUpdate
 * turns music or beat time into a position t, GetParameter finds the bracketing keys and holds,
 * blends linearly, eases, orbits, or fits a four-key curve, and ApplyToCamera writes the result
 * into the shared camera controller with soft target tracking. MouseDown and MouseWheel set
 * updateLock, which stops updates until activation or deactivation clears it. When editing is
 * enabled with one key, mouse-driven camera changes are written back into keys. Keys round-trip
 * through a binary layout, and FirstParameter and LastParameter require a non-empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Lanrovia.Common.Model;
using Lanrovia.Common.CommonFormats;
using CTUtilCLR;

namespace Lanrovia.Common.CameraWork
{
    public class ParameterCameraWork : AbstractCameraWork
    {
        public const string TypeName = "ParameterCameraWork";

        /// <summary>
        /// Read only by IsCanParamControl and copied by Clone.
        /// </summary>
        private bool isParamControllable = false;//パラメータで編集したとき

        /// <summary>
        /// While true, CameraMotionUpdate returns at once; only CameraWorkActivate and
        /// CameraWorkDisctivate clear it.
        /// </summary>
        private bool updateLock;
        /// <summary>
        /// Key position from the latest CameraMotionUpdate; applyCameraToFrame uses it to pick the
        /// key that receives a mouse edit.
        /// </summary>
        private float lastT = 0;

        public override int BeatCount
        {
            get
            {
                return beatCount;
            }
            set
            {
                SetBeatCount(value);
            }
        }
        /// <summary>
        /// Divides BeatTime when LerpWithMusicTime is off: with 8, a BeatTime of 4 gives t = 0.5.
        /// </summary>
        private int beatCount = 8;
        public void SetBeatCount(int bc)
        {
            beatCount = bc;
        }

        private readonly List<CameraWorkParameter> camParams = new List<CameraWorkParameter>();
        public IEnumerable<CameraWorkParameter> Parameters
        {
            get
            {
                return camParams;
            }
        }
        public int ParameterCount
        {
            get
            {
                return camParams.Count;
            }
        }
        public CameraWorkParameter GetParameter(int i)
        {
            return camParams[i];
        }
        public CameraWorkParameter this[int i]
        {
            get
            {
                return GetParameter(i);
            }
        }
        public void AddParameter(CameraWorkParameter param,float frameNumber)
        {
            // FrameNumber is overwritten, then the list is re-sorted so the bracket searches and
            // First/LastParameter stay correct.
            param.FrameNumber = frameNumber;
            camParams.Add(param);
            SortParams();
        }
        public void RemoveParameter(CameraWorkParameter param)
        {
            // Removing keeps the remaining keys in order, so no re-sort is needed.
            camParams.Remove(param);
        }
        public void RemoveAtParameter(int i)
        {
            camParams.RemoveAt(i);
        }
        public void ClearParameter()
        {
            camParams.Clear();
        }
        public bool IsContainParameter(CameraWorkParameter param)
        {
            return camParams.Contains(param);
        }
        public void SortParams()
        {
            camParams.Sort((p0, p1) =>
            {
                // List.Sort is not stable, so keys sharing a FrameNumber may end up in either
                // order.
                return Math.Sign(p0.FrameNumber - p1.FrameNumber);
            });
        }

        /// <summary>
        /// Bone position before offsets, from the latest GetTargetPosition call. After
        /// ApplyToCamera it holds the bone of the key in effect, and the write-back methods
        /// subtract it to rebuild bone-relative target offsets.
        /// </summary>
        private CtVector3D lastTargetPos = new CtVector3D(0, 0, 0);

        public ParameterCameraWork(CtCameraController camCtrl)
            : base(camCtrl)
        {
            // Runs the base deactivation with no model and leaves updateLock false.
            CameraWorkDisctivate(null);
        }
        public override void CameraWorkActivate(IDanceModel targetModel)
        {
            updateLock = false;

            base.CameraWorkActivate(targetModel);
            if (targetModel == null) return;

            // Setting the target to the first key's target first means the SoftAutoTraceLevel
            // blend in ApplyToCamera starts from that target, not from a leftover value.
            cameraCtrl.CameraTarget = GetTargetPosition(targetModel, FirstParameter);
            ApplyToCamera(targetModel, FirstParameter);
        }
        public override void CameraMotionUpdate(IDanceModel targetModel, CameraMotionArgs arg)
        {
            if (targetModel == null) return;
            if (arg == null) return;
            if (updateLock) return;

            // Bone matrices are refreshed before bone positions are read by GetParameter and
            // ApplyToCamera.
            targetModel.UpdateMatrices();

            float t = 0;
            // t is measured in the same units as FrameNumber, from either the music-time position
            // or beats divided by beatCount.
            if (LerpWithMusicTime)
            {
                t = (float)arg.LerpPostionWithMusicTime;
            }
            else
            {
                t = (float)(arg.BeatTime / beatCount);
            }
            // Stored so later mouse edits know which key was in effect.
            lastT = t;

            ApplyToCamera(targetModel, GetParameter(targetModel, t));
        }

        public override void CameraWorkDisctivate(IDanceModel targetModel)
        {
            base.CameraWorkDisctivate(targetModel);
            updateLock = false;
        }

        public override CtCameraController GetPreviewCameraControler(IDanceModel targetModel, CameraMotionArgs arg)
        {
            // The clone receives the result, so the live controller's camera properties stay as
            // they are. Unlike ApplyToCamera, the target is set directly with no soft tracking,
            // and updateLock is not consulted.
            CtCameraController clone = cameraCtrl.Clone();
            clone.CameraTarget = GetTargetPosition(targetModel, FirstParameter);

            float t = LerpWithMusicTime ? (float)arg.LerpPostionWithMusicTime : (float)(arg.BeatTime / beatCount);
            CameraWorkParameter p = GetParameter(targetModel, t);

            if (p == null) return clone;

            CtVector3D target = GetTargetPosition(targetModel, p);

            clone.FieldOfView = p.FieldOfView;
            clone.CameraUp = p.Up;
            clone.CameraTarget = target;
            clone.CameraPosition = GetCameraPosition(p, target);

            return clone;
        }

        public void ApplyToCamera(IDanceModel targetModel, CameraWorkParameter param)
        {
            if (param == null) return;

            CtVector3D target = GetTargetPosition(targetModel, param);

            cameraCtrl.FieldOfView = param.FieldOfView;
            cameraCtrl.CameraUp = param.Up;
            // Moves the target SoftAutoTraceLevel of the way toward the key's target: 1 snaps and
            // 0 keeps the old target. At 0.25, a move from x=0 toward x=8 lands on x=2. The
            // position is then built from this blended target, so relative offsets follow the
            // lagging target.
            cameraCtrl.CameraTarget -= (cameraCtrl.CameraTarget - target) * param.SoftAutoTraceLevel;
            cameraCtrl.CameraPosition = GetCameraPosition(param, cameraCtrl.CameraTarget);
        }
        private CtVector3D GetCameraPosition(CameraWorkParameter param, CtVector3D targetPosition)
        {
            // Per axis, Relative adds the stored offset to the target, and Absolute uses the
            // stored coordinate as is. A target y of 1.5 with a relative y of 0.5 gives 2.0.
            CtVector3D resPos = new CtVector3D();
            for (int i = 0; i < 3; i++)
            {
                if (param.PositionCoordinateMode[i] == CameraParameterCoordinateMode.Relative)
                {
                    resPos[i] = targetPosition[i] + param.Position[i];
                }
                else
                {
                    resPos[i] = param.Position[i];
                }
            }
            return resPos;
        }
        public CtVector3D GetTargetPosition(IDanceModel targetModel, CameraWorkParameter param)
        {
            CtVector3D target = new CtVector3D(0, 0, 0);
            //ボーン位置
            target = targetModel.GetBonePosition(param.TargetBoneName);
            lastTargetPos = target;
            //ボーン座標に足す
            for (int i = 0; i < 3; i++)
            {
                if (param.TargetCoordinateMode[i] == CameraParameterCoordinateMode.Relative)
                {
                    target[i] += param.Target[i];
                }
                else
                {
                    target[i] = param.Target[i];
                }
            }
            return target;
        }

        public CameraWorkParameter GetParameter(IDanceModel targetModel, float t)
        {
            // LastParameter is checked first, so a single key is always returned. Outside the key
            // range the end key itself is returned, and indexing an empty list throws.
            if (LastParameter.FrameNumber <= t) return LastParameter;
            if (t <= FirstParameter.FrameNumber) return FirstParameter;

            CameraWorkParameter p_1 = null; //補間 -1
            CameraWorkParameter p0  = null; //補間 0
            CameraWorkParameter p1  = null; //補間 +1
            CameraWorkParameter p2  = null; //補間 +2

            for (int i = 0; i < camParams.Count - 1; i++)
            {
                // Sorting guarantees at most one i with key[i] <= t < key[i+1]. With keys at 0,
                // 0.5 and 1, t = 0.75 selects the keys at 0.5 and 1.
                if (camParams[i].FrameNumber <= t && t < camParams[i + 1].FrameNumber)
                {
                    p0 = camParams[i];
                    p1 = camParams[i + 1];
                    // At either end, the missing neighbour is replaced by the nearest bracketing
                    // key, so the smooth curve always gets four points.
                    if (i-1 >= 0) p_1 = camParams[i-1];
                    else p_1 = p0;
                    if (i+2 < camParams.Count) p2 = camParams[i+2];
                    else p2 = p1;
                }
            }

            if (p0 != null && p1 != null)
            {
                // The bracket condition makes p1's frame strictly greater than p0's, so the
                // fraction lies in [0, 1). In the example above, paramT = (0.75 - 0.5) / 0.5 =
                // 0.5.
                float paramT = (t - p0.FrameNumber) / (p1.FrameNumber - p0.FrameNumber);

                // The earlier key's interpolation type governs the whole segment; None holds p0
                // unchanged until p1's frame.
                if (p0.InterpolateType == CameraParameterInterpolateType.None)
                {
                    return p0;
                }
                else if (p0.InterpolateType == CameraParameterInterpolateType.Smooth)
                {
                    return interpolateSmooth(targetModel, p_1, p0, p1, p2, paramT);
                }
                // Every type other than None and Smooth is handled by interpolate.
                return interpolate(targetModel, p0, p1, paramT);
            }
            // Reached when no bracket matched, for example with a NaN t. ApplyToCamera then does
            // nothing, and the preview keeps the first key's target.
            return null;
        }


        public CameraWorkParameter interpolate(IDanceModel targetModel, CameraWorkParameter p0, CameraWorkParameter p1, float paramT)
        {
            // The result has every axis Absolute, holding resolved world targets and positions for
            // the current pose. TargetBoneName is copied from p0, but each axis then overrides
            // that bone's position.
            CameraWorkParameter resC = new CameraWorkParameter();

            resC.TargetBoneName = p0.TargetBoneName;

            CtVector3D target0 = GetTargetPosition(targetModel, p0);
            CtVector3D target1 = GetTargetPosition(targetModel, p1);
            CtVector3D camPos0 = GetCameraPosition(p0, target0);
            CtVector3D camPos1 = GetCameraPosition(p1, target1);

            float mokuhyosen_t = paramT;

            if (p0.InterpolateType == CameraParameterInterpolateType.SlowInSlowOut)
            {
                // SlowInSlowOut only remaps the blend factor; all quantities are still blended
                // between the same two endpoints.
                mokuhyosen_t = ParameterConverter.ConvertSlowInSlowOut(paramT);
            }

            resC.FieldOfView = (1 - mokuhyosen_t) * p0.FieldOfView + mokuhyosen_t * p1.FieldOfView;
            resC.SoftAutoTraceLevel = (1 - mokuhyosen_t) * p0.SoftAutoTraceLevel + mokuhyosen_t * p1.SoftAutoTraceLevel;
            resC.Up = (1 - mokuhyosen_t) * p0.Up + mokuhyosen_t * p1.Up;
            resC.SetPositionCoordinateMode(CameraParameterCoordinateMode.Absolute);
            resC.SetTargetCoordinateMode(CameraParameterCoordinateMode.Absolute);

            if (p0.InterpolateType == CameraParameterInterpolateType.LinerRotation)
            {
                // The target is blended linearly, and the camera orbits it. The target-to-camera
                // direction rotates about the cross product of the two directions by the blend
                // fraction of the angle between them, while the distance is blended separately.
                // With distances 10 and 20 and directions 90 degrees apart, halfway puts the
                // camera 15 from the target, rotated 45 degrees.
                resC.Target = (1 - mokuhyosen_t) * target0 + mokuhyosen_t * target1;

                CtVector3D oldVector = camPos0 - target0;
                CtVector3D newVector = camPos1 - target1;

                CtVector3D front0 = oldVector;
                CtVector3D front1 = newVector;
                front0.Normalize();
                front1.Normalize();

                float s0 = oldVector.Length;
                float s1 = newVector.Length;

                CtVector3D rotAxis = front0 ^ front1;
                rotAxis.Normalize();

                float nearScale = (1 - mokuhyosen_t) * s0 + mokuhyosen_t * s1;

                float kaku = front0 * front1;
                // The dot product is clamped to [-1, 1] so Acos never receives a value rounded
                // just outside its domain.
                kaku = (kaku < -1) ? (-1) : kaku;
                kaku = (kaku > 1) ? 1 : kaku;
                double theta = Math.Acos(kaku);

                CtMatrix4x4 rotMat = CtMatrix4x4.Rotate(rotAxis, theta * mokuhyosen_t);
                CtVector3D result = CtMatrix4x4.Mulv3xM4N(front0, rotMat);

                resC.Position = resC.Target + nearScale * result;
            }
            else
            {
                // Every other type blends targets and camera positions in a straight line.
                resC.Target = (1 - mokuhyosen_t) * target0 + mokuhyosen_t * target1;
                resC.Position = (1 - mokuhyosen_t) * camPos0 + mokuhyosen_t * camPos1;
            }

            return resC;
        }

        public CameraWorkParameter interpolateSmooth(IDanceModel targetModel, CameraWorkParameter p_1, CameraWorkParameter p0, CameraWorkParameter p1, CameraWorkParameter p2, float paramT)
        {
            // Each quantity is a weighted sum of four consecutive keys, with da3 weights at
            // offsets t+1, t, t-1 and t-2. At paramT = 0 the weights are 0, 1, 0, 0, so the curve
            // passes through p0, and at 1 it reaches p1. At 0.5 they are -0.0625, 0.5625, 0.5625,
            // -0.0625, summing to 1. No slow-in easing is applied.
            CameraWorkParameter resC = new CameraWorkParameter();
            resC.TargetBoneName = p0.TargetBoneName;

            CtVector3D target0 = GetTargetPosition(targetModel, p0);
            CtVector3D target1 = GetTargetPosition(targetModel, p1);
            CtVector3D targetM1 = GetTargetPosition(targetModel, p_1);
            CtVector3D target2 = GetTargetPosition(targetModel, p2);
            CtVector3D camPos0 = GetCameraPosition(p0, target0);
            CtVector3D camPos1 = GetCameraPosition(p1, target1);
            CtVector3D camPosM1 = GetCameraPosition(p_1, targetM1);
            CtVector3D camPos2 = GetCameraPosition(p2, target2);

            float mokuhyosen_t = paramT;

            resC.FieldOfView = curve3D(p_1.FieldOfView, p0.FieldOfView, p1.FieldOfView, p2.FieldOfView, mokuhyosen_t);
            resC.SoftAutoTraceLevel = curve3D(p_1.SoftAutoTraceLevel, p0.SoftAutoTraceLevel, p1.SoftAutoTraceLevel, p2.SoftAutoTraceLevel, mokuhyosen_t);
            resC.Up = curve3D(p_1.Up, p0.Up, p1.Up, p2.Up, mokuhyosen_t);
            resC.SetPositionCoordinateMode(CameraParameterCoordinateMode.Absolute);
            resC.SetTargetCoordinateMode(CameraParameterCoordinateMode.Absolute);

            resC.Target = curve3D(targetM1, target0, target1, target2, mokuhyosen_t);
            resC.Position = curve3D(camPosM1, camPos0, camPos1, camPos2, mokuhyosen_t);
            return resC;
        }

        private static float da3(float x)
        {
            // The kernel is symmetric, piecewise quadratic and zero for |x| >= 2. It gives 1 at 0,
            // 0 at 1 and 2, and 0.5625 at 0.5 from both adjacent pieces, so the pieces meet.
            if (x < 0) x = -x;
            if (x < 2)
            {
                if (x < 1)
                {
                    if (x < 0.5)
                    {
                        return (float)(1 - 7 * x * x / 4);
                    }
                    return (float)((7 - 12 * x + 5 * x * x) / 4);
                }
                if (x < 1.5)
                {
                    return (float)((5 - 8 * x + 3 * x * x) / 4);
                }
                return (float)(-1 + x - x * x / 4);
            }
            return 0;
        }
        private static CtVector3D curve3D(CtVector3D a, CtVector3D b, CtVector3D c, CtVector3D d, float t)
        {
            // All three overloads apply the same four weights to vectors, floats and doubles.
            return a * da3(t+1) + b * da3(t)+ c* da3(t-1) + d * da3(t-2);
        }
        private static float curve3D(float a, float b, float c, float d, float t)
        {
            return a * da3(t + 1) + b * da3(t) + c * da3(t - 1) + d * da3(t - 2);
        }
        private static double curve3D(double a, double b, double c, double d, float t)
        {
            return a * da3(t + 1) + b * da3(t) + c * da3(t - 1) + d * da3(t - 2);
        }

        /// <summary>
        /// Both properties index the list directly and throw on an empty list.
        /// </summary>
        public CameraWorkParameter FirstParameter { get { return camParams[0]; } }
        public CameraWorkParameter LastParameter { get { return camParams[camParams.Count - 1]; } }

        public override AbstractCameraWork Clone(CtCameraController camCtrl)
        {
            // Each key is cloned and re-added at its own frame, with AddParameter sorting after
            // each add. updateLock and lastT are not copied.
            ParameterCameraWork res = new ParameterCameraWork(camCtrl);

            foreach (CameraWorkParameter p in camParams)
            {
                res.AddParameter(p.Clone(), p.FrameNumber);
            }
            res.beatCount = beatCount;
            res.CameraEyeSightDelay = CameraEyeSightDelay;
            res.CameraEyeSightMode = CameraEyeSightMode;
            res.isParamControllable = isParamControllable;
            res.IsResetPosition = IsResetPosition;
            res.LerpWithMusicTime = LerpWithMusicTime;

            return res;
        }

        public override string CameraWorkTypeName
        {
            get
            {
                return TypeName;
            }
        }

        public bool IsParamControllable
        {
            get
            {
                return isParamControllable;
            }
            set
            {
                isParamControllable = value;
            }
        }
        public bool IsCanParamControl
        {
            get
            {
                // Mouse edits are written back to a key only when editing is enabled and exactly
                // one key exists.
                return isParamControllable && camParams.Count == 1;
            }
        }

        public override bool MouseDown(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize)
        {
            // From here on, CameraMotionUpdate stops applying keys until the work is activated or
            // deactivated again.
            updateLock = true;
            return base.MouseDown(e, screenSize);
        }
        public override bool MouseMove(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize)
        {
            return base.MouseMove(e, screenSize);
        }
        public override bool MouseUp(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize)
        {
            bool res = base.MouseUp(e, screenSize);
            // Returns false whenever write-back is not allowed, regardless of the base result;
            // otherwise the camera is copied into the key in effect at lastT.
            if (!IsCanParamControl) return false;
            applyCameraToFrame();
            return res;
        }
        public override bool MouseWheel(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize)
        {
            updateLock = true;
            bool res = base.MouseWheel(e, screenSize);
            if (!IsCanParamControl) return false;
            applyCameraToFrame();
            return res;
        }

        public bool EditParameterMouseDown(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize, CameraWorkParameter cwParam)
        {
            // The EditParameter handlers leave updateLock alone and skip the IsCanParamControl
            // check. They write into the caller's key on each move, up and wheel, while the down
            // handler writes nothing.
            return base.MouseDown(e, screenSize);
        }
        public bool EditParameterMouseMove(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize, CameraWorkParameter cwParam)
        {
            bool res = base.MouseMove(e, screenSize);
            ApplyCameraToFrame(cwParam);
            return res;
        }
        public bool EditParameterMouseUp(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize, CameraWorkParameter cwParam)
        {
            bool res = base.MouseUp(e, screenSize);
            ApplyCameraToFrame(cwParam);
            return res;
        }
        public bool EditParameterMouseWheel(System.Windows.Forms.MouseEventArgs e, System.Drawing.SizeF screenSize, CameraWorkParameter cwParam)
        {
            bool res = base.MouseWheel(e, screenSize);
            ApplyCameraToFrame(cwParam);
            return res;
        }

        private void applyCameraToFrame()
        {
            // Chooses the key with GetParameter's bracket rules at lastT. The controller's target
            // becomes target minus lastTargetPos on relative axes, and the position becomes
            // position minus target on relative axes. With a bone at y=1 and a camera target at
            // y=1.4, the stored offset is 0.4. FieldOfView and Up are left unchanged.
            CameraWorkParameter cwParam = null;
            if (LastParameter.FrameNumber <= lastT) cwParam = LastParameter;
            else if (lastT <= FirstParameter.FrameNumber) cwParam = FirstParameter;
            else
            {
                for (int i = 0; i < camParams.Count - 1; i++)
                {
                    if (camParams[i].FrameNumber <= lastT && lastT < camParams[i + 1].FrameNumber)
                    {
                        cwParam = camParams[i];
                        break;
                    }
                }
            }
            if (cwParam != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (cwParam.TargetCoordinateMode[i] == CameraParameterCoordinateMode.Relative)
                    {
                        cwParam.Target[i] = cameraCtrl.CameraTarget[i] - lastTargetPos[i];
                    }
                    else
                    {
                        cwParam.Target[i] = cameraCtrl.CameraTarget[i];
                    }
                    if (cwParam.PositionCoordinateMode[i] == CameraParameterCoordinateMode.Relative)
                    {
                        cwParam.Position[i] = cameraCtrl.CameraPosition[i] - cameraCtrl.CameraTarget[i];
                    }
                    else
                    {
                        cwParam.Position[i] = cameraCtrl.CameraPosition[i];
                    }
                }
            }
        }
        public void ApplyCameraToFrame(CameraWorkParameter cwParam)
        {
            // Same conversion into the given key as applyCameraToFrame, and it also copies
            // FieldOfView and Up. A null key is ignored.
            if (cwParam != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (cwParam.TargetCoordinateMode[i] == CameraParameterCoordinateMode.Relative)
                    {
                        cwParam.Target[i] = cameraCtrl.CameraTarget[i] - lastTargetPos[i];
                    }
                    else
                    {
                        cwParam.Target[i] = cameraCtrl.CameraTarget[i];
                    }
                    if (cwParam.PositionCoordinateMode[i] == CameraParameterCoordinateMode.Relative)
                    {
                        cwParam.Position[i] = cameraCtrl.CameraPosition[i] - cameraCtrl.CameraTarget[i];
                    }
                    else
                    {
                        cwParam.Position[i] = cameraCtrl.CameraPosition[i];
                    }
                }

                cwParam.FieldOfView = cameraCtrl.FieldOfView;
                cwParam.Up = cameraCtrl.CameraUp;
            }
        }

        public void WriteToBinary(BinaryWriter bw)
        {
            // The header holds the beat count and the key count. Each key then stores its frame,
            // position, target, up, FOV as a float, bone name, trace level, rotate flag,
            // interpolation type as an int, and position then target mode bytes per axis. Each
            // record ends with an int length of extra data, written here as 0.
            bw.Write(BeatCount);
            bw.Write(ParameterCount);

            foreach (CameraWorkParameter param in Parameters)
            {
                bw.Write(param.FrameNumber);
                ModelWriter.WriteVector3(bw, param.Position);
                ModelWriter.WriteVector3(bw, param.Target);
                ModelWriter.WriteVector3(bw, param.Up);
                bw.Write((float)param.FieldOfView);
                ModelWriter.WriteString(bw, param.TargetBoneName);
                bw.Write(param.SoftAutoTraceLevel);
                bw.Write(param.InterpolateConsiderRotate);
                bw.Write((int)param.InterpolateType);
                bw.Write((byte)param.PositionCoordinateMode[0]);
                bw.Write((byte)param.PositionCoordinateMode[1]);
                bw.Write((byte)param.PositionCoordinateMode[2]);
                bw.Write((byte)param.TargetCoordinateMode[0]);
                bw.Write((byte)param.TargetCoordinateMode[1]);
                bw.Write((byte)param.TargetCoordinateMode[2]);

                int dataLen = 0;
                bw.Write(dataLen);
            }
        }
        public void ReadFromBinary(BinaryReader cbr)
        {
            int bc = cbr.ReadInt32();

            // Goes through the BeatCount setter and so through SetBeatCount.
            BeatCount = bc;

            int pc = cbr.ReadInt32();
            // Keys are appended to any already present; the list is not cleared first.
            for (int i = 0; i < pc; i++)
            {
                CameraWorkParameter p = new CameraWorkParameter();
                p.FrameNumber = cbr.ReadSingle();
                p.Position = ModelReader.ReadVector3(cbr);
                p.Target = ModelReader.ReadVector3(cbr);
                p.Up = ModelReader.ReadVector3(cbr);
                p.FieldOfView = cbr.ReadSingle();
                p.TargetBoneName = ModelReader.ReadString(cbr);
                p.SoftAutoTraceLevel = cbr.ReadSingle();
                p.InterpolateConsiderRotate = cbr.ReadBoolean();
                p.InterpolateType = (CameraParameterInterpolateType)cbr.ReadInt32();

                p.PositionCoordinateMode[0] = (CameraParameterCoordinateMode)cbr.ReadByte();
                p.PositionCoordinateMode[1] = (CameraParameterCoordinateMode)cbr.ReadByte();
                p.PositionCoordinateMode[2] = (CameraParameterCoordinateMode)cbr.ReadByte();
                p.TargetCoordinateMode[0] = (CameraParameterCoordinateMode)cbr.ReadByte();
                p.TargetCoordinateMode[1] = (CameraParameterCoordinateMode)cbr.ReadByte();
                p.TargetCoordinateMode[2] = (CameraParameterCoordinateMode)cbr.ReadByte();
                int dataLen = cbr.ReadInt32();
                // Extra trailing data is skipped by seeking, so a record with a positive length
                // needs a seekable stream.
                if (dataLen > 0)
                {
                    cbr.BaseStream.Seek(dataLen, SeekOrigin.Current);
                }

                // Re-adding sorts after every key, so the list ends up ordered even if the file
                // was not.
                AddParameter(p, p.FrameNumber);
            }
        }
    }
}
