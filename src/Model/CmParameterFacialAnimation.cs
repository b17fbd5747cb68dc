using CTUtilCLR;
using System.Collections.Generic;

namespace Lanrovia.Common.Model
{
    public class CmParameterFacialAnimation : CmFacialAnimation
    {
        public List<CmFacialAnimationLine> AnimationLines = new List<CmFacialAnimationLine>();

        public CmParameterFacialAnimation() : base() { }

        public override bool ApplyAnimation(double timeStep, IDanceModel model)
        {
            currentTime += timeStep;

            if (currentTime > duration)
            {
                currentTime = 0;
                return false;
            }
            return true;
        }
    }

    public class CmFacialAnimationLine
    {
        public string MorphName = "";
        public List<CmFacialAimationFrame> KeyFrames = new List<CmFacialAimationFrame>();
    }

    public class CmFacialAimationFrame
    {
        public float FramePosition;
        public float Level = 1.0f;
        public CmFacialAimationInterpolateType InterpolateType;

    }
}
