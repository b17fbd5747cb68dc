/*
 * Holds one camera state as a set of parameters: position, target, up vector, field of view, bone
 * name, per-axis coordinate modes and interpolation type. It is copied through
 * AbstractCopyableObject and identified there by the begin and end tags. It can be filled from a
 * camera controller in two ways. One stores the position as an offset from the target. The other
 * stores a given absolute position and marks every position axis as Absolute. With the height
 * lock, the target's Y axis is marked Absolute; without it, the target is zeroed.
 */
using System;
using Lanrovia.Common.CommonFormats;
using CTUtilCLR;

namespace Lanrovia.Common.CameraWork
{
    public class CameraWorkParameter : AbstractCopyableObject<CameraWorkParameter>
    {
        public const String BeginTag = "begin_cameraparameter";
        public const String EndTag = "end_cameraparameter";

        public float FrameNumber; //should be FLOAT because some operation could be occured with float and this paramater will cast to float
        /// <summary>
        /// Defaults to 1/15, about 0.067, the same fraction of the gap that the auto-trace camera
        /// works cover per update.
        /// </summary>
        public float SoftAutoTraceLevel = (float)1.0 / 15;
        public String TargetBoneName = "";
        public CtVector3D Position;
        public CtVector3D Target;
        public CtVector3D Up;
        public Double FieldOfView;
        public Boolean InterpolateConsiderRotate = false;
        /// <summary>
        /// One mode per axis, indexed through CameraParameterCoordinateIndex; entries not set stay
        /// at the enum's zero value.
        /// </summary>
        public CameraParameterCoordinateMode[] PositionCoordinateMode = new CameraParameterCoordinateMode[3];
        public CameraParameterCoordinateMode[] TargetCoordinateMode = new CameraParameterCoordinateMode[3];
        public CameraParameterInterpolateType InterpolateType = CameraParameterInterpolateType.LinerRotation;


        public CameraWorkParameter() { }

        /// <summary>
        /// Position axes keep their default modes here, because ApplyCameraParam does not touch
        /// them.
        /// </summary>
        public CameraWorkParameter(CtCameraController camCtrl, String targetBoneName, Boolean lockHeight)
        {
            ApplyCameraParam(camCtrl,targetBoneName,lockHeight);
        }

        public CameraWorkParameter(CtCameraController camCtrl,String targetBoneName ,Boolean lockHeight, CtVector3D camPosition)
            : this(camCtrl,targetBoneName,lockHeight,camPosition,CameraParameterInterpolateType.LinerRotation) { }
		
        /// <summary>
        /// Unlike ApplyCameraParam, the given position is stored as it is, not as an offset from
        /// the target.
        /// </summary>
        public CameraWorkParameter(CtCameraController camCtrl, String targetBoneName, Boolean lockHeight, CtVector3D camPosition,CameraParameterInterpolateType interpolate)
        {
            this.TargetBoneName = targetBoneName;
            this.Target = camCtrl.CameraTarget;
            this.Position = camPosition;
            this.Up = camCtrl.CameraUp;
            this.FieldOfView = camCtrl.FieldOfView;

            //カメラターゲットの値を「絶対座標」で切り替える
            if (lockHeight)
            {
                // Only the Y axis is marked; the X and Z target modes keep their current values.
                this.TargetCoordinateMode[(int)CameraParameterCoordinateIndex.Y] = CameraParameterCoordinateMode.Absolute;
            }
            else
            {
                this.Target = new CtVector3D(0, 0, 0);
            }
            //カメラ位置の値を「絶対座標」で切り替える
            SetPositionCoordinateMode(CameraParameterCoordinateMode.Absolute);

            this.InterpolateType = interpolate;
        }

        /// <summary>
        /// Coordinate modes are never reset here, so calling it again with lockHeight false leaves
        /// an earlier Absolute mode on Y.
        /// </summary>
        public void ApplyCameraParam(CtCameraController camCtrl, String targetBoneName, Boolean lockHeight)
        {
            TargetBoneName = targetBoneName;
            Target = camCtrl.CameraTarget;
            Position = camCtrl.CameraPosition - camCtrl.CameraTarget; //カメラ位置はカメラターゲットからの差分を記録する。
            Up = camCtrl.CameraUp;
            FieldOfView = camCtrl.FieldOfView;
            //カメラターゲットの値を「絶対座標」で切り替える
            if (lockHeight)
            {
                TargetCoordinateMode[(int)CameraParameterCoordinateIndex.Y] = CameraParameterCoordinateMode.Absolute;
            }
            else
            {
                Target = new CtVector3D(0, 0, 0);
            }
        }

        /// <summary>
        /// Applies the same mode to all three position axes.
        /// </summary>
        public void SetPositionCoordinateMode(CameraParameterCoordinateMode mode)
        {
            for (int i = 0; i < PositionCoordinateMode.Length; i++)
            {
                PositionCoordinateMode[i] = mode;
            }
        }

        /// <summary>
        /// Applies the same mode to all three target axes.
        /// </summary>
        public void SetTargetCoordinateMode(CameraParameterCoordinateMode mode)
        {
            for (int i = 0; i < TargetCoordinateMode.Length; i++)
            {
                TargetCoordinateMode[i] = mode;
            }
        }

        public override void CopyFrom(AbstractCopyableObject<CameraWorkParameter> rb)
        {
            // Any source that is not a CameraWorkParameter gives null here and leaves this
            // instance unchanged.
            CameraWorkParameter cameraPara = rb as CameraWorkParameter;
            if (cameraPara != null)
            {
                FrameNumber = cameraPara.FrameNumber;
                Position = cameraPara.Position;
                Target = cameraPara.Target;
                Up = cameraPara.Up;
                FieldOfView = cameraPara.FieldOfView;
                TargetBoneName = cameraPara.TargetBoneName;
                SoftAutoTraceLevel = cameraPara.SoftAutoTraceLevel;
                InterpolateConsiderRotate = cameraPara.InterpolateConsiderRotate;
                InterpolateType = cameraPara.InterpolateType;
                // The modes are copied into this instance's own arrays, so later changes to the
                // source arrays do not reach the copy.
                Array.Copy(cameraPara.PositionCoordinateMode, PositionCoordinateMode, 3);
                Array.Copy(cameraPara.TargetCoordinateMode, TargetCoordinateMode, 3);
            }
        }

        /// <summary>
        /// Factory used by the copyable base class to make a blank instance.
        /// </summary>
        protected override CameraWorkParameter create()
        {
            return new CameraWorkParameter();
        }

        protected override String beginTag
        {
            get { return BeginTag; }
        }

        protected override String endTag
        {
            get { return EndTag; }
        }
    }
}
