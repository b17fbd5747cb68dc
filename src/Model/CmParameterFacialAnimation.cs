/*
 * Plays facial morph key-frame tracks. Each ApplyAnimation call advances currentTime by timeStep,
 * linearly interpolates every line's level at that time and passes it to the model by morph name,
 * and it reports false once time passes duration.
 */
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
            float t = (float)currentTime;
            foreach (CmFacialAnimationLine line in AnimationLines)
            {
                List<CmFacialAimationFrame> keys = line.KeyFrames;
                if (keys.Count == 0) continue;
                // Before or at the first key the first level holds; beyond the last key no
                // interval matches, so the last level holds.
                float level = t <= keys[0].FramePosition ? keys[0].Level : keys[keys.Count - 1].Level;
                for (int i = 1; i < keys.Count && t > keys[0].FramePosition; i++)
                {
                    if (t < keys[i].FramePosition)
                    {
                        CmFacialAimationFrame a = keys[i - 1], b = keys[i];
                        // Keys must ascend by FramePosition. Between a at 0 with level 0 and b at
                        // 10 with level 1, t = 2.5 gives 0.25.
                        level = a.Level + (b.Level - a.Level) * (t - a.FramePosition) / (b.FramePosition - a.FramePosition);
                        break;
                    }
                }
                model.SetMorphParam(line.MorphName, level);
            }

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
