using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.Model;

namespace Lanrovia.Common.DanceMotion
{
    /// <summary>
    /// A dance motion that gives a pose for a beat time.
    /// </summary>
    public interface IDanceMotion
    {
        int BeatCount { get; }
        DancePose GetPose(double beatTime);
        DancePose FirstPose { get; }
        DancePose LastPose { get; }
        void CreateDanceMotionInformation(IDanceModel model, IDanceMotionInformationFactory factory);
        void RemoveDanceMotionInformation(IDanceModel model);
        DanceMotionInformation GetDanceMotionInformation(IDanceModel model);
        string Name { get; }
        bool IsRepeatable { get; set; }
        string MotionHash { get; }
        bool RequireBeatTime { get; }
    }

    /// <summary>
    /// A motion made from poses of its own (not composed of other motions).
    /// </summary>
    public interface IDanceMotionLeaf : IDanceMotion
    {
        bool IsHorizontialInversed { get; set; }
        string GetRepresentName(MchaLanguageID lang);
    }

    public interface IDanceMotionInformationFactory
    {
        DanceMotionInformation CreateDanceMotionInformation(IDanceModel model, IDanceMotion motion);
    }

    public enum DancePoseState
    {
        Normal = 0,
        CryptLocked,
    }

    public enum DancePoseFootState
    {
        Auto,
        LeftOnGround,
        RightOnGround,
    }

    public enum DanceMotionSequenceMode
    {
        Sequence,
        PoseArray,
    }

    /// <summary>
    /// Weight of a skin (morph) in a pose.
    /// </summary>
    public struct SkinState
    {
        public static readonly SkinState Zero = new SkinState(0);
        public float Weight;

        public SkinState(float weight)
        {
            Weight = weight;
        }
    }
}
