/*
 * Stand-in for the 3D engine's skinned model (IDanceModel), which the library's caller hands in;
 * the engine is not rebuilt. A small fixed skeleton over the BoneNames OMP.* bones with rest
 * offsets: SetPose keeps the pose, UpdateMatrices computes world positions and rotations by
 * forward kinematics from the pose's bone rotations and BodyPosition, and morph weights are kept
 * for a fixed set of morph names.
 */
using System.Collections.Generic;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Model;

namespace Lanrovia.Stubs
{
    /// <summary>
    /// UpdateMatrices walks the skeleton table in order, so each parent's world rotation and
    /// position are set before its children read them, and the constructor runs it once so every
    /// bone has a rest position before any pose is given. GetBonePosition and RotateVectorByBone
    /// read only these cached results, so a SetPose or CleanPose shows only after the next
    /// UpdateMatrices. Alias names map onto OMP.* bones; an unknown bone gives the zero vector, an
    /// unknown morph reads as 0, and setting one is ignored.
    /// </summary>
    public class StubDanceModel : IDanceModel
    {
        // Bone, parent, rest offset from the parent. Parents come before their children.
        private static readonly object[][] skeleton =
        {
            new object[] { BoneNames.ROOT, null, new CtVector3D(0, 0, 0) },
            new object[] { BoneNames.LOWERBODY, BoneNames.ROOT, new CtVector3D(0, 10, 0) },
            new object[] { BoneNames.UPPERBODY, BoneNames.ROOT, new CtVector3D(0, 10.5f, 0) },
            new object[] { BoneNames.UPPERBODY2, BoneNames.UPPERBODY, new CtVector3D(0, 1.5f, 0) },
            new object[] { BoneNames.NECK, BoneNames.UPPERBODY2, new CtVector3D(0, 2, 0) },
            new object[] { BoneNames.HEAD, BoneNames.NECK, new CtVector3D(0, 1, 0) },
            new object[] { BoneNames.L_SHOULDER, BoneNames.UPPERBODY2, new CtVector3D(1, 1.5f, 0) },
            new object[] { BoneNames.L_UPPERARM, BoneNames.L_SHOULDER, new CtVector3D(1, 0, 0) },
            new object[] { BoneNames.L_ELBOW, BoneNames.L_UPPERARM, new CtVector3D(2.5f, 0, 0) },
            new object[] { BoneNames.L_WRIST, BoneNames.L_ELBOW, new CtVector3D(2.5f, 0, 0) },
            new object[] { BoneNames.R_SHOULDER, BoneNames.UPPERBODY2, new CtVector3D(-1, 1.5f, 0) },
            new object[] { BoneNames.R_UPPERARM, BoneNames.R_SHOULDER, new CtVector3D(-1, 0, 0) },
            new object[] { BoneNames.R_ELBOW, BoneNames.R_UPPERARM, new CtVector3D(-2.5f, 0, 0) },
            new object[] { BoneNames.R_WRIST, BoneNames.R_ELBOW, new CtVector3D(-2.5f, 0, 0) },
            new object[] { BoneNames.L_HIP, BoneNames.LOWERBODY, new CtVector3D(1, -1, 0) },
            new object[] { BoneNames.L_KNEE, BoneNames.L_HIP, new CtVector3D(0, -4, 0) },
            new object[] { BoneNames.L_ANKLE, BoneNames.L_KNEE, new CtVector3D(0, -4, 0) },
            new object[] { BoneNames.R_HIP, BoneNames.LOWERBODY, new CtVector3D(-1, -1, 0) },
            new object[] { BoneNames.R_KNEE, BoneNames.R_HIP, new CtVector3D(0, -4, 0) },
            new object[] { BoneNames.R_ANKLE, BoneNames.R_KNEE, new CtVector3D(0, -4, 0) },
        };

        private static readonly Dictionary<string, string> aliases = new Dictionary<string, string>
        {
            { "Hips", BoneNames.LOWERBODY }, { "Chest2", BoneNames.UPPERBODY2 }, { "Head", BoneNames.HEAD },
            { "LeftAnkle", BoneNames.L_ANKLE }, { "RightAnkle", BoneNames.R_ANKLE },
            { "LeftWrist", BoneNames.L_WRIST }, { "RightWrist", BoneNames.R_WRIST },
        };

        private readonly Dictionary<string, CtVector3D> positions = new Dictionary<string, CtVector3D>();
        private readonly Dictionary<string, CtQuaternion> rotations = new Dictionary<string, CtQuaternion>();
        private readonly Dictionary<string, float> morphs = new Dictionary<string, float>
        {
            { "まばたき", 0 }, { "ウィンク", 0 }, { "ウィンク右", 0 }, { "あ", 0 }, { "い", 0 }, { "う", 0 }, { "え", 0 }, { "お", 0 },
        };
        private DancePose pose;

        public StubDanceModel()
        {
            UpdateMatrices();
        }

        /// <summary>The pose last set, null after CleanPose.</summary>
        public DancePose Pose { get { return pose; } }

        public float GetMorphParam(string morphName)
        {
            float w;
            return morphs.TryGetValue(morphName, out w) ? w : 0;
        }

        public void CleanPose()
        {
            pose = null;
        }

        public void SetPose(DancePose pose)
        {
            this.pose = pose;
        }

        public void UpdateMatrices()
        {
            foreach (object[] bone in skeleton)
            {
                string name = (string)bone[0];
                string parent = (string)bone[1];
                CtQuaternion local = pose == null ? Identity : Normalized(pose[name].Rotate);
                if (parent == null)
                {
                    rotations[name] = local;
                    positions[name] = (CtVector3D)bone[2] + (pose == null ? CtVector3D.Zero : pose.BodyPosition);
                }
                else
                {
                    rotations[name] = rotations[parent] * local;
                    positions[name] = positions[parent] + Rotate(rotations[parent], (CtVector3D)bone[2]);
                }
            }
        }

        public CtVector3D GetBonePosition(string boneName)
        {
            CtVector3D v;
            return positions.TryGetValue(Resolve(boneName), out v) ? v : CtVector3D.Zero;
        }

        public CtVector3D RotateVectorByBone(CtVector3D v, string boneName)
        {
            CtQuaternion q;
            return rotations.TryGetValue(Resolve(boneName), out q) ? Rotate(q, v) : CtVector3D.Zero;
        }

        public bool IsHasMorph(string morphName)
        {
            return morphName != null && morphs.ContainsKey(morphName);
        }

        public void SetMorphParam(string morphName, float weight)
        {
            if (IsHasMorph(morphName))
            {
                morphs[morphName] = weight;
            }
        }

        public void UpdateMorph()
        {
        }

        private static readonly CtQuaternion Identity = new CtQuaternion(0, 0, 0, 1);

        private static string Resolve(string name)
        {
            string bone;
            return name != null && aliases.TryGetValue(name, out bone) ? bone : (name ?? "");
        }

        private static CtQuaternion Normalized(CtQuaternion q)
        {
            float len = (float)System.Math.Sqrt(q.X * q.X + q.Y * q.Y + q.Z * q.Z + q.W * q.W);
            return len == 0 ? Identity : new CtQuaternion(q.X / len, q.Y / len, q.Z / len, q.W / len);
        }

        private static CtVector3D Rotate(CtQuaternion q, CtVector3D v)
        {
            CtQuaternion r = q * new CtQuaternion(v.X, v.Y, v.Z, 0) * new CtQuaternion(-q.X, -q.Y, -q.Z, q.W);
            return new CtVector3D(r.X, r.Y, r.Z);
        }
    }
}
