/*
 * Follows a named bone like AutoTraceCameraWork, but always moves the target by a fixed 1/15 of
 * the gap per update, and also applies the height lock when the camera work is activated. The
 * offset between camera position and target is recorded on deactivation and restored on
 * activation. Each update keeps that offset while the target closes in on the bone, and
 * CameraWorkContainer saves and restores the same fields as for AutoTraceCameraWork.
 */
using System;
using CTUtilCLR;
using Torsavia;
using Lanrovia.Common.Model;

namespace Lanrovia.Common.CameraWork
{
    /// <summary>
    /// ミニキャラ用の、スカートを映さないようにするカメラワーク。
    /// ・Y座標は固定にする
    /// </summary>
    public class AutoTraceCameraWorkForMiniChar : AbstractCameraWork
    {
        public const String TypeName = "AutoTraceCameraWorkForMiniChar";

        public String TargetBoneName { get; set; }
        public Boolean IsLockCameraHeight { get; set; }

        protected CtVector3D cameraPossitionDif;
        protected CtVector3D lastCameraTarget;

        public AutoTraceCameraWorkForMiniChar(CtCameraController camCtrl)
            : base(camCtrl)
        {
            TargetBoneName = "Chest2";
            IsLockCameraHeight = true;

            // Called with null only to capture the controller's current target and camera offset;
            // the base part just clears drag flags.
            CameraWorkDisctivate(null);
        }

        /// <summary>
        /// Used when loading saved data, so the offset and last target come from the arguments
        /// instead of the controller.
        /// </summary>
        public AutoTraceCameraWorkForMiniChar(CtCameraController camCtrl, String targetBoneName, Boolean isLockHeight, CtVector3D posDiff, CtVector3D lastTarget)
            : base(camCtrl)
        {
            TargetBoneName = targetBoneName;
            IsLockCameraHeight = isLockHeight;
            lastCameraTarget = lastTarget;
            cameraPossitionDif = posDiff;
        }

        public CtVector3D CameraPositionDif
        {
            get { return cameraPossitionDif; }
        }
        public CtVector3D LastCameraTarget
        {
            get { return lastCameraTarget; }
        }
        
        public override void CameraMotionUpdate(IDanceModel targetModel ,CameraMotionArgs arg)
        {
            if (targetModel == null) { return; }

            targetModel.UpdateMatrices();
            // Measured before the target moves, so the whole camera is carried along with the
            // target.
            CtVector3D diff = cameraCtrl.CameraPosition - cameraCtrl.CameraTarget;
            CtVector3D targetBonePos = new CtVector3D(0, 0, 0);
            targetBonePos = targetModel.GetBonePosition(TargetBoneName);

            // With the lock, the bone height is swapped for the current target height, so the step
            // has no vertical part.
            if (IsLockCameraHeight)
            {
                targetBonePos.Y = cameraCtrl.CameraTarget.Y;
            }

            // The step size is fixed: with a target at X 0 and a bone at X 30, the target moves to
            // X 2.
            cameraCtrl.CameraTarget -= (cameraCtrl.CameraTarget - targetBonePos) / 15.0f;
            cameraCtrl.CameraPosition = cameraCtrl.CameraTarget + diff;
        }
        
        public override void CameraWorkActivate(IDanceModel targetModel)
        {
            base.CameraWorkActivate(targetModel);
            if (targetModel == null) { return; }

            lastCameraTarget = targetModel.GetBonePosition(TargetBoneName);
            // Unlike AutoTraceCameraWork, activation also keeps the current target height when the
            // lock is on, so the target never jumps vertically.
            if (IsLockCameraHeight)
            {
                lastCameraTarget.Y = cameraCtrl.CameraTarget.Y;
            }

            cameraCtrl.CameraTarget = lastCameraTarget;
            cameraCtrl.CameraPosition = cameraCtrl.CameraTarget + cameraPossitionDif;
        }

        public override void CameraWorkDisctivate(IDanceModel targetModel)
        {
            base.CameraWorkDisctivate(targetModel);
            lastCameraTarget = cameraCtrl.CameraTarget;
            // Stored so that the next activation can put the camera back at the same distance and
            // direction from its target.
            cameraPossitionDif = cameraCtrl.CameraPosition - cameraCtrl.CameraTarget;
        }

        public override AbstractCameraWork Clone(CtCameraController camCtrl)
        {
            // There is no trace delay to copy; everything else, including the base settings, is
            // carried over.
            return new AutoTraceCameraWorkForMiniChar(camCtrl) {
                TargetBoneName = this.TargetBoneName,
                IsLockCameraHeight = this.IsLockCameraHeight,
                cameraPossitionDif = this.cameraPossitionDif,
                lastCameraTarget = this.lastCameraTarget,
                CameraEyeSightMode = this.CameraEyeSightMode,
                CameraEyeSightDelay = this.CameraEyeSightDelay,
                IsResetPosition = this.IsResetPosition,
                LerpWithMusicTime = this.LerpWithMusicTime
            };
        }

        public override String CameraWorkTypeName
        {
            get { return TypeName; }
        }
    }
}
