/*
 * Moves the camera along a straight line from a start point to an end point over BeatCount beats,
 * while the target eases toward a named bone in the horizontal plane. On activation the target is
 * placed on the bone at its current height, and the start and end points are shifted in Z by the
 * bone's Z into the use positions. Each update interpolates between those use positions by
 * BeatTime divided by BeatCount. It reports itself as not loopable.
 */
using System;
using CTUtilCLR;

namespace Lanrovia.Common.CameraWork
{
    public class LinearCameraWork : AbstractCameraWork
    {
        public const String TypeName = "LinearCameraWork";

        public String TargetBoneName { get; set; }
        /// <summary>
        /// Settable, unlike the base, and defaults to 16; it sets the length of the interpolation
        /// and tells CameraWorkMaker how many beats to skip.
        /// </summary>
        public override int BeatCount
        {
            get { return beatCount; }
            set { SetBeatCount(value); }
        }
        public void SetBeatCount(int bc)
        {
            beatCount = bc;
        }
        public override Boolean IsLoopable
        {
            get { return false; }

        }

        private int beatCount = 16;
        /// <summary>
        /// Only Z is shifted by the bone position at activation; X and Y of the path stay fixed in
        /// world space.
        /// </summary>
        private CtVector3D startPos = new CtVector3D(-30, 10, -10);
        private CtVector3D endPos = new CtVector3D(50, 30, -40);
        public LinearCameraWork(CtCameraController camCtrl)
            : base(camCtrl)
        {
            TargetBoneName = "Head";
        }

        public CtVector3D StartPos
        {
            get { return startPos; }
            set { startPos = value; }
        }
        public CtVector3D EndPos
        {
            get { return endPos; }
            set { endPos = value; }
        }
        public CtVector3D UseStartPos
        {
            get { return useStartPos; }
        }
        public CtVector3D UseEndPos
        {
            get { return useEndPos; }
        }

        CtVector3D useStartPos;
        CtVector3D useEndPos;

        public override void CameraMotionUpdate(Model.IDanceModel targetModel ,CameraMotionArgs arg)
        {
            if (targetModel == null)
            {
                return;
            }

            targetModel.UpdateMatrices();
            CtVector3D targetBonePos = new CtVector3D(0, 0, 0);
            targetBonePos = targetModel.GetBonePosition(TargetBoneName);

            // The target keeps its height and closes 1/45 of the horizontal gap per update, so a
            // 45-unit gap shrinks by 1.
            targetBonePos.Y = cameraCtrl.CameraTarget.Y;
            cameraCtrl.CameraTarget -= (cameraCtrl.CameraTarget - targetBonePos) / 45.0f;

            // For BeatTime 4 and BeatCount 16 the ratio is 0.25, putting the camera a quarter of
            // the way from the start to the end. The ratio is not clamped, so beat times outside 0
            // to BeatCount give points on the line beyond its ends.
            float interpoleRatio = (float)(arg.BeatTime / BeatCount);
            
            cameraCtrl.CameraPosition = useStartPos*(1-interpoleRatio) + useEndPos*interpoleRatio;
        }

        public override void CameraWorkActivate(Model.IDanceModel targetModel )
        {
            base.CameraWorkActivate(targetModel);
            if (targetModel == null) { return; }
            // Matrices are refreshed before reading the bone, so the position matches the model's
            // current pose.
            targetModel.UpdateMatrices();

            CtVector3D targetBonePos = new CtVector3D(0, 0, 0);
            targetBonePos = targetModel.GetBonePosition(TargetBoneName);

            targetBonePos.Y = cameraCtrl.CameraTarget.Y;
            // The target jumps straight to the bone here; later updates only ease it.
            cameraCtrl.CameraTarget = targetBonePos;

            useStartPos = startPos;
            useEndPos = endPos;
            // Only Z follows the bone's depth.
            useStartPos.Z+= targetBonePos.Z;
            useEndPos.Z += targetBonePos.Z;
        }

        public override AbstractCameraWork Clone(CtCameraController camCtrl)
        {
            // The computed use positions are copied too, so a clone can be updated without first
            // being activated.
            LinearCameraWork cw = new LinearCameraWork(camCtrl) { 
                TargetBoneName = this.TargetBoneName,  
                beatCount = this.beatCount, 
                useStartPos = this.useStartPos, 
                useEndPos = this.useEndPos, 
                startPos = this.startPos,
                endPos = this.endPos,
                CameraEyeSightMode = this.CameraEyeSightMode,
                CameraEyeSightDelay = this.CameraEyeSightDelay,
                IsResetPosition = this.IsResetPosition,
                LerpWithMusicTime = this.LerpWithMusicTime
            };
            
            return cw;
        }

        public override String CameraWorkTypeName
        {
            get { return TypeName; }
        }
    }
}
