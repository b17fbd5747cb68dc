namespace Lanrovia.Common.CommonFormats
{
    /// <summary>
    /// Language ids; the numbers are stored in files.
    /// </summary>
    public enum MchaLanguageID
    {
        Japanese = 0,
        English = 1,
        Chinese,
        Germany,
    }

    /// <summary>
    /// Tells who uses the program; motion packs of another user stay locked.
    /// </summary>
    public interface IMotionPackUserInfoProvider
    {
        string UserName { get; }
    }

    public enum ChRigidBodyShapeType
    {
        Sphere,
        Box,
        Capsule,
    }

    public enum ChBoneType
    {
        Rotate,
        RotateAndMove,
        IK,
    }

    public enum ChBoneLocalAxisMode
    {
        None,
        Euler,
    }

    public enum ChCameraBarrierType
    {
        Plane,
        Sphere,
    }

    public enum ChCameraBarrierTargetType
    {
        Bone,
        Position,
    }

    public enum DanceMotionMotionChangeStartPosition
    {
        Start,
        Middle,
    }

    /// <summary>
    /// Ids of the containers embedded in a motion stream.
    /// </summary>
    public enum DanceMotionEmbeddedContainer
    {
        CameraBarrier = 0,
        MotionChangeParams = 1,
    }

    /// <summary>
    /// Ids of common containers; they share one stream with DanceMotionEmbeddedContainer's 0 and 1.
    /// </summary>
    public enum ICommonContainerType
    {
        AnalyzeInformation = 2,
    }
}
