using CTUtilCLR;
using Lanrovia.Common.DanceMotion;

namespace Lanrovia.Common.Model
{
    /// <summary>
    /// The engine's skinned model that dances. The library's caller hands one in.
    /// </summary>
    public interface IDanceModel
    {
        void CleanPose();
        void SetPose(DancePose pose);
        void UpdateMatrices();
        CtVector3D GetBonePosition(string boneName);
        CtVector3D RotateVectorByBone(CtVector3D v, string boneName);
        bool IsHasMorph(string morphName);
        void SetMorphParam(string morphName, float weight);
        void UpdateMorph();
    }

    public interface CmISelectable
    {
        bool IsSelected { get; set; }
        bool IsHovered { get; set; }
    }

    public enum CmVowel
    {
        _,
        A,
        I,
        U,
        E,
        O,
        N,
    }

    public enum CmModelEyeState
    {
        EyeOpened,
        EyeClosed,
    }

    public enum CmFacialAimationInterpolateType
    {
        Linear,
    }

    public enum StageDropObjectControlMode
    {
        Normal,
    }

    public enum StageDropObjectCreateMode
    {
        TopOrBottom,
    }

    /// <summary>
    /// Update data the engine hands to a stage each frame.
    /// </summary>
    public class ChStageUpdateParam
    {
    }
}
