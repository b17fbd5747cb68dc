/*
 * Samples a dance motion on a dance model into bone-position trajectories and derives comparison
 * measures from them. It also supplies motion wrappers and the pose type they exchange.
 * DanceMotionInformation either reads a binary cache file named from the motion's MotionHash, or
 * poses the model every 0.2 beat, records six bone positions and writes that file; init then
 * derives start and end positions and a repeatability flag. Its static helpers compare the end
 * facing of one motion with the start of another. DanceMotionLerp, DanceMotionReverse and
 * DanceMotionSequence remap beat time onto other motions, and DancePose holds bone and skin states
 * with blending and left-right mirroring.
 */
using Lanrovia.Common.Model;
using System;
using CTUtilCLR;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Lanrovia.Common.DanceMotion
{
  

    /// <summary>
    /// Holds sampled trajectories of hips, ankles, wrists and head for one motion, plus facing
    /// directions at its start and end. All six lists are indexed by the same sample number and
    /// must stay the same length.
    /// </summary>
    public class DanceMotionInformation
    {
        public IDanceMotion DanceMotion { get; private set; }
        public IDanceModel DanceModel { get; private set; }
        /// <summary>
        /// Set by init from the first and last hip samples with Y forced to 0, so Displacement
        /// measures horizontal travel only.
        /// </summary>
        public CtVector3D InitalPosition { get; private set; }
        public CtVector3D LastPosition { get; private set; }
        /// <summary>
        /// True when the limb offsets from the hips at the last sample differ from those at the
        /// first by a summed distance under 4; set by init.
        /// </summary>
        public bool IsRepeatable { get; private set; }
        /// <summary>
        /// Filled by init and stays 0 until init runs.
        /// </summary>
        private double diffFromInitToLast = 0;

        /// <summary>
        /// Sample k of every list belongs to the same pose, taken at beat 0.2 * k when built by
        /// sampling. These lists are public, so changing them after a length has been read leaves
        /// that cached length stale.
        /// </summary>
        public List<CtVector3D> PositionTrajectory = new List<CtVector3D>();
        public List<CtVector3D> LeftFootTrajectory = new List<CtVector3D>();
        public List<CtVector3D> RightFootTrajectory = new List<CtVector3D>();
        public List<CtVector3D> LeftHandTrajectory = new List<CtVector3D>();
        public List<CtVector3D> RightHandTrajectory = new List<CtVector3D>();
        public List<CtVector3D> HeadTrajectory = new List<CtVector3D>();
        /// <summary>
        /// -1 means not yet computed. The length getters fill these on first read, and since a
        /// computed length is never negative it is kept from then on.
        /// </summary>
        private float positionTrajectoryLength=-1;
        private float leftFootTrajectoryLength=-1;
        private float rightFootTrajectoryLength=-1;
        private float leftHandTrajectoryLength=-1;
        private float rightHandTrajectoryLength=-1;
        private float headTrajectoryLength=-1;

        /// <summary>
        /// Facing directions are the vector (0, 0, -1) turned by the lower-body or root bone; these
        /// defaults remain only if neither sampling nor a file supplies values.
        /// </summary>
        public CtVector3D InitialDirection = new CtVector3D(0,0,-1);
        public CtVector3D LastDirection = new CtVector3D(0, 0, -1);
        public CtVector3D InitialRootDirection = new CtVector3D(0, 0, -1);
        /// <summary>
        /// Root direction at the first sample whose beat reaches BeatCount - 0.75, not at the final
        /// sample. GetRootAngleDiff compares it with the next motion's InitialRootDirection.
        /// </summary>
        public CtVector3D LastBeatRootDirection = new CtVector3D(0, 0, -1);
        public CtVector3D LastRootDirection = new CtVector3D(0, 0, -1);

        /// <summary>
        /// Used only by CreateHorizontalInversion, which fills the lists itself and calls init;
        /// DanceModel stays unset here.
        /// </summary>
        private DanceMotionInformation(IDanceMotion dm) {
            this.DanceMotion = dm;
        }

        /// <summary>
        /// Builds a left-right mirror image by negating X of every hip position and direction,
        /// mirroring each limb's offset from the hips, and swapping left with right feet and hands.
        /// For hips (1, 0, 0) and left foot (1.2, 0, 0), the offset (0.2, 0, 0) becomes (-0.2, 0,
        /// 0), and the new right foot is (-1.2, 0, 0).
        /// </summary>
        public DanceMotionInformation CreateHorizontalInversion() {
            DanceMotionInformation n = new DanceMotionInformation(this.DanceMotion);

            // Copies samples unchanged first; the second loop rewrites them in place. Every list
            // must hold at least as many entries as PositionTrajectory.
            for (int i = 0; i < PositionTrajectory.Count; i++) {
                n.PositionTrajectory.Add(PositionTrajectory[i]);
                n.LeftFootTrajectory.Add(LeftFootTrajectory[i]);
                n.RightFootTrajectory.Add(RightFootTrajectory[i]);
                n.LeftHandTrajectory.Add(LeftHandTrajectory[i]);
                n.RightHandTrajectory.Add(RightHandTrajectory[i]);
                n.HeadTrajectory.Add(HeadTrajectory[i]);
            }

            // Directions carry no hip offset, so mirroring them only needs X negated.
            CtVector3D init = InitialDirection;
            CtVector3D last = LastDirection;
            CtVector3D initRoot = InitialRootDirection;
            CtVector3D lastBeat = LastBeatRootDirection;
            CtVector3D lastRoot = LastRootDirection;
            init.X = -init.X;
            last.X = -last.X;
            initRoot.X = -initRoot.X;
            lastBeat.X = -lastBeat.X;
            lastRoot.X = -lastRoot.X;
            n.InitialDirection = init;
            n.LastDirection = last;
            n.InitialRootDirection = initRoot;
            n.LastBeatRootDirection = lastBeat;
            n.LastRootDirection = lastRoot;


            for (int i = 0; i < PositionTrajectory.Count; i++) {

                // Offsets are taken before hip sample i is overwritten below. Reading them
                // afterwards would measure against the mirrored hips and place the limbs wrongly.
                CtVector3D leftVec = n.LeftFootTrajectory[i] - n.PositionTrajectory[i];
                CtVector3D rightVec = n.RightFootTrajectory[i] - n.PositionTrajectory[i];

                CtVector3D leftHVec = n.LeftHandTrajectory[i] - n.PositionTrajectory[i];
                CtVector3D rightHVec = n.RightHandTrajectory[i] - n.PositionTrajectory[i];

                CtVector3D headVec = n.HeadTrajectory[i] - n.PositionTrajectory[i];

                CtVector3D v = n.PositionTrajectory[i];
                v.X = -v.X;
                n.PositionTrajectory[i] = v;

                leftVec.X = -leftVec.X;
                rightVec.X = -rightVec.X;
                leftHVec.X = -leftHVec.X;
                rightHVec.X = -rightHVec.X;
                headVec.X = -headVec.X;

                // The mirrored left-side offset becomes the right-side point and vice versa,
                // because a mirror swaps sides. The head has no partner and keeps its own mirrored
                // offset.
                n.LeftFootTrajectory[i] = rightVec + n.PositionTrajectory[i];
                n.RightFootTrajectory[i] = leftVec + n.PositionTrajectory[i];

                n.LeftHandTrajectory[i] = rightHVec + n.PositionTrajectory[i];
                n.RightHandTrajectory[i] = leftHVec + n.PositionTrajectory[i];

                n.HeadTrajectory[i] = headVec + n.PositionTrajectory[i];


            }

            // Recomputes start and end positions and IsRepeatable for the mirrored data. The new
            // instance's cached lengths start at -1, so they are measured from the mirrored lists
            // on first read.
            n.init();

            return n;
        }

        /// <summary>
        /// Length of the hip path; the other length properties below follow the same compute-once
        /// pattern.
        /// </summary>
        public float PositionTrajectoryLength {
            get {
                if (positionTrajectoryLength < 0)
                    positionTrajectoryLength = computeLengthOfTrajectory(PositionTrajectory);
                return positionTrajectoryLength;
            }
        }

        public float LeftFootTrajectoryLength {
            get {
                if (leftFootTrajectoryLength < 0)
                    leftFootTrajectoryLength = computeLengthOfTrajectory(LeftFootTrajectory);
                return leftFootTrajectoryLength;
            }
        }

        public float RightFootTrajectoryLength {
            get {
                if (rightFootTrajectoryLength < 0)
                    rightFootTrajectoryLength = computeLengthOfTrajectory(RightFootTrajectory);
                return rightFootTrajectoryLength;
            }
        }

        public float LeftHandTrajectoryLength {
            get {
                if (leftHandTrajectoryLength < 0)
                    leftHandTrajectoryLength = computeLengthOfTrajectory(LeftHandTrajectory);
                return leftHandTrajectoryLength;
            }
        }

        public float RightHandTrajectoryLength {
            get {
                if (rightHandTrajectoryLength < 0)
                    rightHandTrajectoryLength = computeLengthOfTrajectory(RightHandTrajectory);
                return rightHandTrajectoryLength;
            }
        }

        public float HeadTrajectoryLength {
            get {
                if (headTrajectoryLength < 0)
                    headTrajectoryLength = computeLengthOfTrajectory(HeadTrajectory);
                return headTrajectoryLength;
            }
        }

        /// <summary>
        /// Sums the distances between consecutive samples. For points (0,0,0), (3,4,0), (3,4,1) the
        /// result is 5 + 1 = 6; an empty or single-point list gives 0.
        /// </summary>
        private float computeLengthOfTrajectory(List<CtVector3D> trajectory) {
            float result = 0;
            for (int i = 1; i < trajectory.Count; i++)
                result += (float)CtVector3D.GetDistance(trajectory[i], trajectory[i - 1]);
            return result;
        }

        /// <summary>
        /// 運動強度. 独自に定義したもので, 特に基準はない.
        /// </summary>
        public float Intensity {
            get {
                // Weights the head path by 2, the hands by 1 and the feet by 1.3, then divides by
                // the beat count. Head 4, hands 3 and 3, and feet 2 and 2 over 4 beats gives (8 +
                // 6 + 5.2) / 4 = 4.8. A BeatCount of 0 makes this a float division by zero.
                return (HeadTrajectoryLength * 2f + (LeftHandTrajectoryLength + RightHandTrajectoryLength) + (LeftFootTrajectoryLength + RightFootTrajectoryLength) * 1.3f) / DanceMotion.BeatCount;
            }
        }

        public double DiffFromInitToLast {
            get {
                return diffFromInitToLast;
            }
        }

        public CtVector3D Displacement {
            get {
                // Both ends have Y zeroed by init, so this is the horizontal travel of the hips
                // over the whole motion.
                return LastPosition - InitalPosition;
            }
        }

        /// <summary>
        /// Written first in every cache file. ReadFromBinary accepts a file only when this value
        /// matches exactly, so changing the layout below needs a new value here.
        /// </summary>
        private static float anzVersion = 2f;


        private CtVector3D readVector3D(BinaryReader br) {
            return new CtVector3D(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        }
        private void writeVector3D(BinaryWriter bw, CtVector3D v) {
            bw.Write(v.X);
            bw.Write(v.Y);
            bw.Write(v.Z);
        }

        /// <summary>
        /// Layout: version, sample count taken from LeftFootTrajectory, then per sample left foot,
        /// right foot, hips, left hand, right hand and head, then the five direction vectors.
        /// ReadFromBinary reads them back in exactly this order.
        /// </summary>
        public void WriteToBinary(BinaryWriter bw) {
            bw.Write(anzVersion);
            bw.Write(LeftFootTrajectory.Count);
            for (int i = 0; i < LeftFootTrajectory.Count; i++) {
                this.writeVector3D(bw, LeftFootTrajectory[i]);
                this.writeVector3D(bw, RightFootTrajectory[i]);
                this.writeVector3D(bw, PositionTrajectory[i]);
                this.writeVector3D(bw, LeftHandTrajectory[i]);
                this.writeVector3D(bw, RightHandTrajectory[i]);
                this.writeVector3D(bw, HeadTrajectory[i]);
            }
            this.writeVector3D(bw, InitialDirection);
            this.writeVector3D(bw, LastDirection);
            this.writeVector3D(bw, InitialRootDirection);
            this.writeVector3D(bw, LastBeatRootDirection);
            this.writeVector3D(bw, LastRootDirection);
        }
        /// <summary>
        /// Returns false without reading further when the version differs. Samples are appended to
        /// whatever the lists already hold, and a stream that ends early makes the reader throw
        /// after some samples were added, so a caller that retries must clear the lists first.
        /// </summary>
        public bool ReadFromBinary(BinaryReader br) {
            bool isSuccess = false;
            float version = br.ReadSingle();
            if (version == anzVersion) {
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++) {
                    LeftFootTrajectory.Add(this.readVector3D(br));
                    RightFootTrajectory.Add(this.readVector3D(br));
                    PositionTrajectory.Add(this.readVector3D(br));
                    LeftHandTrajectory.Add(this.readVector3D(br));
                    RightHandTrajectory.Add(this.readVector3D(br));
                    HeadTrajectory.Add(this.readVector3D(br));
                }
                InitialDirection = this.readVector3D(br);
                LastDirection = this.readVector3D(br);
                InitialRootDirection = this.readVector3D(br);
                LastBeatRootDirection = this.readVector3D(br);
                LastRootDirection = this.readVector3D(br);
                isSuccess = true;
            }
            return isSuccess;
        }




        /// <summary>
        /// Reads a stream in the cache layout. If its version does not match, the lists stay empty
        /// and init then throws when it indexes the first hip sample.
        /// </summary>
        public DanceMotionInformation(BinaryReader br, IDanceMotion motion) {
            this.DanceMotion = motion;
            this.ReadFromBinary(br);
            this.init();
        }




        /// <summary>
        /// Loads the analysis from the per-motion cache file when it reads back in full. Otherwise
        /// it poses the dancer through the motion, records the trajectories and writes the cache.
        /// Either way, the dancer ends in its clean pose.
        /// </summary>
        public DanceMotionInformation(IDanceModel dancer, IDanceMotion motion) {


            // Cache files sit in the user's local application data folder, under a Torsavia folder
            // and its MotionAnalyze subfolder, one per MotionHash with the .dad extension. Two
            // motions with equal MotionHash therefore share one file.
            string ftDataDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                "Torsavia");
            ftDataDir = System.IO.Path.Combine(ftDataDir, "MotionAnalyze");
            string ftDataPath = System.IO.Path.Combine(ftDataDir, motion.MotionHash + ".dad");

            DanceModel = dancer;
            this.DanceMotion = motion;
            dancer.CleanPose();



            //ファイルからロード
            bool isNeedCreate = true;
            // Any exception while reading, such as from a truncated file, is swallowed and leaves
            // isNeedCreate true, which sends control to the rebuild below.
            if (File.Exists(ftDataPath)) {
                try {
                    using (FileStream fs = new FileStream(ftDataPath, FileMode.Open, FileAccess.Read)) {
                        using (BinaryReader br = new BinaryReader(fs)) {
                            isNeedCreate = !this.ReadFromBinary(br);
                        }
                    }
                } catch {
                }
            }

            if (isNeedCreate) {
                //ファイルからのロードに失敗したので、読みかけの軌跡を捨てて作成
                foreach (var trajectory in new[] { LeftFootTrajectory, RightFootTrajectory, PositionTrajectory, LeftHandTrajectory, RightHandTrajectory, HeadTrajectory }) {
                    trajectory.Clear();
                }
                {//幹ディレクトリ
                    if (!Directory.Exists(ftDataDir)) {
                        Directory.CreateDirectory(ftDataDir);
                    }
                }

                // Set once the root direction near the last beat has been captured, so later
                // samples do not overwrite it.
                bool isFirstDirection = false;
                // An integer step with i = step * 0.2 gives BeatCount * 5 + 1 samples from beat 0
                // up to BeatCount inclusive. For 4 beats that is 21 samples at 0, 0.2, ..., 4.
                for (int step = 0; step <= motion.BeatCount * 5; step++) {
                    double i = step * 0.2;
                    DancePose p = motion.GetPose(i);
                    dancer.SetPose(p);
                    // Bone positions are read only after the matrices are updated for the new
                    // pose.
                    dancer.UpdateMatrices();

                    LeftFootTrajectory.Add(dancer.GetBonePosition("LeftAnkle"));
                    RightFootTrajectory.Add(dancer.GetBonePosition("RightAnkle"));
                    PositionTrajectory.Add(dancer.GetBonePosition("Hips"));
                    LeftHandTrajectory.Add(dancer.GetBonePosition("LeftWrist"));
                    RightHandTrajectory.Add(dancer.GetBonePosition("RightWrist"));
                    HeadTrajectory.Add(dancer.GetBonePosition("Head"));

                    // Only step 0 gives exactly 0, so the initial directions come from the first
                    // pose.
                    if (i == 0) {
                        //初期方向取得
                        InitialDirection = dancer.RotateVectorByBone(new CtVector3D(0, 0, -1), BoneNames.LOWERBODY);
                        InitialRootDirection = dancer.RotateVectorByBone(new CtVector3D(0, 0, -1), BoneNames.ROOT);
                    }

                    // For 4 beats the threshold is 3.25. Step 16 gives 3.2, so the capture happens
                    // at step 17, beat 3.4. With BeatCount 0 the threshold is negative and the
                    // first sample is used.
                    if (i >= motion.BeatCount - 0.75f) {
                        if (!isFirstDirection) {
                            //ビートのルートの方向取得
                            LastBeatRootDirection = dancer.RotateVectorByBone(new CtVector3D(0, 0, -1), BoneNames.ROOT);
                            isFirstDirection = true;
                        }
                    }
                }

                // Taken after the loop, so these come from the pose at beat BeatCount, the last
                // one set.
                LastDirection = dancer.RotateVectorByBone(new CtVector3D(0, 0, -1), BoneNames.LOWERBODY);
                LastRootDirection = dancer.RotateVectorByBone(new CtVector3D(0, 0, -1), BoneNames.ROOT);


                //ファイルに保存
                try {
                    // Write failures are swallowed, and the sampled data in memory is still used
                    // for this instance.
                    using (FileStream fs = new FileStream(ftDataPath, FileMode.Create, FileAccess.Write)) {
                        using (BinaryWriter bw = new BinaryWriter(fs)) {
                            this.WriteToBinary(bw);
                        }
                    }
                } catch {
                }



                // Resets the dancer so the sampling poses do not carry over to the caller.
                dancer.CleanPose();
            }


            init();
        }

        /// <summary>
        /// Requires at least one hip sample. It derives start and end hip positions flattened to Y
        /// = 0, plus the repeatability measure. Both public constructors and
        /// CreateHorizontalInversion end here.
        /// </summary>
        private void init() {
            var p1 = PositionTrajectory[0];
            var p2 = PositionTrajectory[PositionTrajectory.Count - 1];
            p1.Y = p2.Y = 0;
            InitalPosition = p1;
            LastPosition = p2;

            // Sums, over feet, hands and head, how far each limb's offset from the hips moved
            // between the first and last samples. A head offset of (0, 1.5, 0) at the start and
            // (0, 1.5, 0.5) at the end adds 0.5. Below 4, the end posture counts as close enough
            // to the start for the motion to repeat.
            diffFromInitToLast = diffTrajectory(LeftFootTrajectory, PositionTrajectory) + diffTrajectory(RightFootTrajectory, PositionTrajectory) +
                diffTrajectory(LeftHandTrajectory, PositionTrajectory) + diffTrajectory(RightHandTrajectory, PositionTrajectory) +
                diffTrajectory(HeadTrajectory, PositionTrajectory);
            IsRepeatable = diffFromInitToLast < 4;
        }

        /// <summary>
        /// Compares offsets rather than absolute positions, so a motion that travels across the
        /// floor but returns to the same posture still scores near 0.
        /// </summary>
        private static float diffTrajectory(List<CtVector3D> tr, List<CtVector3D> center) {
            var v1 = tr[0] - center[0];
            var v2 = tr[tr.Count - 1] - center[center.Count - 1];
            return CtVector3D.GetDistance(v1, v2);
        }

        /// <summary>
        /// Offsets from the hips at the first sample, in a fixed order: head, left foot, right
        /// foot, left hand, right hand. LastPoseVectors uses the same order, so DistancePoseVectors
        /// can pair them by index.
        /// </summary>
        public List<CtVector3D> InitialPoseVectors {
            get {
                return new List<CtVector3D>() {
                    HeadTrajectory[0]-PositionTrajectory[0],
                    LeftFootTrajectory[0]-PositionTrajectory[0],
                    RightFootTrajectory[0]-PositionTrajectory[0],
                    LeftHandTrajectory[0]-PositionTrajectory[0],
                    RightHandTrajectory[0]-PositionTrajectory[0]
                };
            }
        }
        /// <summary>
        /// Same order as InitialPoseVectors, taken at the last sample.
        /// </summary>
        public List<CtVector3D> LastPoseVectors {
            get {
                List<CtVector3D> res = new List<CtVector3D>();
                int i = PositionTrajectory.Count - 1;
                res.Add(HeadTrajectory[i] - PositionTrajectory[i]);
                res.Add(LeftFootTrajectory[i] - PositionTrajectory[i]);
                res.Add(RightFootTrajectory[i] - PositionTrajectory[i]);
                res.Add(LeftHandTrajectory[i] - PositionTrajectory[i]);
                res.Add(RightHandTrajectory[i] - PositionTrajectory[i]);
                return res;
            }
        }

        /// <summary>
        /// Sums index-wise distances over p0's entries; p1 must have at least as many. Comparing
        /// one motion's LastPoseVectors with another's InitialPoseVectors measures how far the
        /// posture jumps at the join.
        /// </summary>
        public static float DistancePoseVectors(List<CtVector3D> p0, List<CtVector3D> p1) {
            float res = 0;
            for (int i = 0; i < p0.Count; i++)
                res += CtVector3D.GetDistance(p0[i], p1[i]);
            return res;
        }


        /// <summary>
        /// Looks up the information each motion holds for the model, which must have been created
        /// beforehand. The lerp and sequence wrappers, and a reverse motion without an entry, give
        /// null, and the comparison below then throws.
        /// </summary>
        public static double GetAngleDiff(IDanceMotion dm1, IDanceMotion dm2, IDanceModel model) {
            return GetAngleDiff(dm1.GetDanceMotionInformation(model), dm2.GetDanceMotionInformation(model));
        }

        /// <summary>
        /// Angle in radians, from 0 to π, between di1's final lower-body facing and di2's initial
        /// one. The product is clamped to [-1, 1] so that rounding after normalising cannot push
        /// Math.Acos out of its domain, where it would return NaN. Facings (0, 0, -1) and (1, 0, 0)
        /// give π/2.
        /// </summary>
        public static double GetAngleDiff(DanceMotionInformation di1, DanceMotionInformation di2) {
            CtVector3D v1 = di1.LastDirection;
            CtVector3D v2 = di2.InitialDirection;
            v1.Normalize();
            v2.Normalize();
            return Math.Acos(CtMath.Clamp(v1 * v2, -1f, 1f));
        }

        public static double GetRootAngleDiff(IDanceMotion dm1, IDanceMotion dm2, IDanceModel model) {

            return GetRootAngleDiff(dm1.GetDanceMotionInformation(model), dm2.GetDanceMotionInformation(model));
        }

        /// <summary>
        /// Same measure for the root bone, but using di1's direction near its last beat rather than
        /// at its final sample.
        /// </summary>
        public static double GetRootAngleDiff(DanceMotionInformation di1, DanceMotionInformation di2) {
            CtVector3D v1 = di1.LastBeatRootDirection;
            CtVector3D v2 = di2.InitialRootDirection;
            v1.Normalize();
            v2.Normalize();
            return Math.Acos(CtMath.Clamp(v1 * v2, -1f, 1f));
        }

        /// <summary>
        /// Defaults: a lower-body turn under 60 degrees and a root turn under 90 degrees, both
        /// converted to radians.
        /// </summary>
        public static bool IsSameDirection(DanceMotionInformation di1, DanceMotionInformation di2) {
            return IsSameDirection(di1, di2, 60 * Math.PI / 180, 90 * Math.PI / 180);
        }

        public static bool IsSameDirection(IDanceMotion dm1, IDanceMotion dm2, double directionBoeder, double rootDirectionBorder, IDanceModel model) {

            return IsSameDirection(dm1.GetDanceMotionInformation(model), dm2.GetDanceMotionInformation(model), directionBoeder, rootDirectionBorder);
        }


        /// <summary>
        /// Both limits are strict: an angle equal to its border counts as a different direction.
        /// </summary>
        public static bool IsSameDirection(DanceMotionInformation di1, DanceMotionInformation di2, double directionBoeder, double rootDirectionBorder) {
            return GetAngleDiff(di1, di2) < directionBoeder && GetRootAngleDiff(di1, di2) < rootDirectionBorder;
        }

    }

    /// <summary>
    /// Plays MainMotion but blends in from PreviousMotion's last pose during the first beat,
    /// smoothing the jump at a motion change.
    /// </summary>
    public class DanceMotionLerp : IDanceMotion {

        public readonly IDanceMotion PreviousMotion;
        public readonly IDanceMotion MainMotion;

        private bool isRepeatable = false;

        public DanceMotionLerp(IDanceMotion prev, IDanceMotion main) {
            this.PreviousMotion = prev;
            this.MainMotion = main;
        }
        public int BeatCount {
            get { return MainMotion.BeatCount; }
        }

        /// <summary>
        /// beatTime itself is the blend factor. At 0 the pose is PreviousMotion's last pose, at 0.5
        /// it is halfway, and from 1 on it is MainMotion's own pose. Negative times still go
        /// through Interpolate, with a negative factor.
        /// </summary>
        public DancePose GetPose(double beatTime) {
            DancePose p = MainMotion.GetPose(beatTime);
            if (beatTime < 1)
                return DancePose.Interpolate(FirstPose, p, beatTime);
            return p;
        }

        public DancePose FirstPose {
            get { return PreviousMotion.LastPose; }
        }

        public DancePose LastPose {
            get { return MainMotion.LastPose; }
        }

        /// <summary>
        /// No analysis is kept for this wrapper: creation does nothing, and
        /// GetDanceMotionInformation always returns null.
        /// </summary>
        public void CreateDanceMotionInformation(IDanceModel model, IDanceMotionInformationFactory factory) {
        }

        public void RemoveDanceMotionInformation(IDanceModel model) {
        }

        public DanceMotionInformation GetDanceMotionInformation(IDanceModel model) {
            return null;
        }

        public string Name {
            get { return "Lerp(" + PreviousMotion.Name + " -> " + MainMotion.Name + ")"; }
        }

        /// <summary>
        /// Not derived from the motions; stays false unless a caller sets it.
        /// </summary>
        public bool IsRepeatable {
            get {
                return isRepeatable;
            }
            set {
                isRepeatable = value;
            }
        }

        /// <summary>
        /// Returns ToString, which this class does not override, so every instance gives the same
        /// type name.
        /// </summary>
        public string MotionHash {
            get { return this.ToString(); }
        }
        public bool RequireBeatTime {
            get {
                return true;
            }
        }
    }

    /// <summary>
    /// Plays SourceMotion backwards: its first and last poses swap, and beat time runs from the
    /// end.
    /// </summary>
    public class DanceMotionReverse : IDanceMotion {
        public IDanceMotion SourceMotion { get; private set; }
        private bool isRepeatable = false;
        /// <summary>
        /// One analysis per model, created on demand through the factory and removed explicitly.
        /// </summary>
        private Dictionary<IDanceModel, DanceMotionInformation> infoTable = new Dictionary<IDanceModel, DanceMotionInformation>();

        public DanceMotionReverse(IDanceMotion src) {
            this.SourceMotion = src;
        }

        public int BeatCount {
            get { return this.SourceMotion.BeatCount; }
        }

        /// <summary>
        /// Beat 0 maps to the source's beat BeatCount, and beat BeatCount maps to its beat 0. For 4
        /// beats, beat 1 reads the source at 3.
        /// </summary>
        public DancePose GetPose(double beatTime) {
            return this.SourceMotion.GetPose(BeatCount - beatTime);
        }

        public DancePose FirstPose {
            get { return this.SourceMotion.LastPose; }
        }

        public DancePose LastPose {
            get { return this.SourceMotion.FirstPose; }
        }

        /// <summary>
        /// Creates the analysis only once per model, passing this reversed motion so that the
        /// factory analyses the backward playback. It then copies that analysis's IsRepeatable onto
        /// this motion.
        /// </summary>
        public void CreateDanceMotionInformation(IDanceModel model, IDanceMotionInformationFactory factory) {
            if (!infoTable.ContainsKey(model)) {
                var v = factory.CreateDanceMotionInformation(model, this);
                infoTable.Add(model, v);
                IsRepeatable = v.IsRepeatable;
            }
        }

        public void RemoveDanceMotionInformation(IDanceModel model) {
            if (infoTable.ContainsKey(model))
                infoTable.Remove(model);
        }

        /// <summary>
        /// Null until CreateDanceMotionInformation has run for this model.
        /// </summary>
        public DanceMotionInformation GetDanceMotionInformation(IDanceModel model) {
            if (infoTable.ContainsKey(model)) {
                return infoTable[model];
            }
            return null;
        }

        public string Name {
            get { return "Rev:" + SourceMotion.Name; }
        }

        public bool IsRepeatable {
            get {
                return isRepeatable;
            }
            set {
                isRepeatable = value;
            }
        }

        /// <summary>
        /// Name doubles as MotionHash, so when the DanceMotionInformation file constructor is used,
        /// the reversed motion's cache file is named after it.
        /// </summary>
        public override string ToString() {
            return Name;
        }
        public string MotionHash {
            get { return this.ToString(); }
        }
        public bool RequireBeatTime {
            get {
                return true;
            }
        }
    }

    /// <summary>
    /// Plays several motions back to back, mapping a beat time onto the motion that covers it.
    /// </summary>
    public class DanceMotionSequence : IDanceMotion {
        public readonly IDanceMotion[] Motions;

        private bool isRepeatable = false;

        public DanceMotionSequence(IDanceMotion[] motions) {
            this.Motions = motions;

            // Summed once here, so changing the array's elements later does not update BeatCount.
            // An empty array gives 0.
            BeatCount = Motions.Sum(motion => motion.BeatCount);
        }
        public int BeatCount {
            get;
            private set;
        }

        /// <summary>
        /// Walks the motions, subtracting each one's beats until beatTime falls inside one. With
        /// motions of 4 and 2 beats, beat 5 becomes beat 1 of the second, and beat 4 exactly
        /// becomes beat 0 of the second. Times at or past the total return LastPose, and a negative
        /// time goes to the first motion unchanged.
        /// </summary>
        public virtual DancePose GetPose(double beatTime) {
            int sumOfPrevBeat = 0;

            foreach (IDanceMotion motion in Motions) {
                if (beatTime < sumOfPrevBeat + motion.BeatCount) {
                    return motion.GetPose(beatTime - sumOfPrevBeat);
                }

                sumOfPrevBeat += motion.BeatCount;
            }

            return this.LastPose;
        }

        public virtual DancePose FirstPose {
            get { return Motions[0].FirstPose; }
        }

        /// <summary>
        /// Needs at least one motion; with an empty array this indexing throws.
        /// </summary>
        public virtual DancePose LastPose {
            get { return Motions[Motions.Length - 1].LastPose; }
        }

        /// <summary>
        /// As with the lerp wrapper, no analysis is created or kept for a sequence.
        /// </summary>
        public void CreateDanceMotionInformation(IDanceModel model, IDanceMotionInformationFactory factory) {
        }

        public void RemoveDanceMotionInformation(IDanceModel model) {
        }

        public DanceMotionInformation GetDanceMotionInformation(IDanceModel model) {
            return null;
        }
        public virtual string Name {
            get { return "DanceMotionSequence " + Motions.Length; }
        }

        public bool IsRepeatable {
            get {
                return isRepeatable;
            }
            set {
                isRepeatable = value;
            }
        }
        /// <summary>
        /// ToString is not overridden here, so this gives the type name unless a subclass overrides
        /// it.
        /// </summary>
        public string MotionHash {
            get { return this.ToString(); }
        }
        public virtual bool RequireBeatTime {
            get {
                return true;
            }
        }
    }


    /// <summary>
    /// A single pose: a BoneState per bone name, a weight per skin name, a body offset and a foot
    /// state.
    /// </summary>
    public class DancePose {
        private DancePoseState poseState;
        public DancePoseState PoseState {
            get {
                return poseState;
            }
            set {
                poseState = value;
            }
        }

        public DancePoseFootState FootState {
            get;
            set;
        }

        /// <summary>
        /// Keyed by name. The constructors use Add, so duplicate names in their arrays throw.
        /// </summary>
        private readonly Dictionary<string, BoneState> boneStateTable = new Dictionary<string, BoneState>();
        private readonly Dictionary<string, SkinState> skinStateTable = new Dictionary<string, SkinState>();

        /// <summary>
        /// Readonly but assigned by the full constructor; the other constructors leave
        /// CtVector3D.Zero.
        /// </summary>
        public readonly CtVector3D BodyPosition = CtVector3D.Zero;

        

        #region Constructors

        /// <summary>
        /// items must hold at least as many entries as bones; entries are paired by index.
        /// </summary>
        public DancePose(string[] bones, BoneState[] items) {
            for (int i = 0; i < bones.Length; i++)
                boneStateTable.Add(bones[i], items[i]);

            FootState = DancePoseFootState.Auto;
        }

        public DancePose(string[] bones, BoneState[] items, string[] skinNames, SkinState[] skinStates, CtVector3D bodyPos)
            : this(bones, items) {
            for (int i = 0; i < skinNames.Length; i++)
                skinStateTable.Add(skinNames[i], skinStates[i]);

            BodyPosition = bodyPos;
        }

        public DancePose(string[] bones) {
            for (int i = 0; i < bones.Length; i++)
                boneStateTable.Add(bones[i], new BoneState());

            FootState = DancePoseFootState.Auto;
        }

        

        /// <summary>
        /// Creates a default BoneState for every name in Lanrovia.Common.BoneNames.Values.
        /// </summary>
        public DancePose() {
            for (int i = 0; i < Lanrovia.Common.BoneNames.Values.Length; ++i)
                boneStateTable.Add(Lanrovia.Common.BoneNames.Values[i], new BoneState());

            FootState = DancePoseFootState.Auto;
        }

        #endregion

        #region Accessors


        public string[] BoneNames {
            get { return boneStateTable.Keys.ToArray(); }
        }

        /// <summary>
        /// A bone absent from the pose reads as a new state built from the identity quaternion (0,
        /// 0, 0, 1), which is not stored. Setting a bone adds or replaces it.
        /// </summary>
        public BoneState this[string boneName] {
            get {
                BoneState boneState;
                if (!boneStateTable.TryGetValue(boneName, out boneState)) {
                    return new BoneState(new CtQuaternion(0f, 0f, 0f, 1f));
                }
                return boneState;
            }
            set {
                boneStateTable[boneName] = value;
            }
        }

        public string[] SkinNames {
            get { return skinStateTable.Keys.ToArray(); }
        }

        /// <summary>
        /// An absent skin reads as SkinState.Zero.
        /// </summary>
        public SkinState GetSkinState(string skinName) {
            SkinState skinWeight;
            if (!skinStateTable.TryGetValue(skinName, out skinWeight))
                return SkinState.Zero;
            return skinWeight;
        }
        #endregion

        #region Methods and Functions

        /// <summary>
        /// Blends two poses at factor t, where 0 gives pose1 and 1 gives pose2. Bone names come
        /// from whichever pose has more of them, and a bone missing from either side blends against
        /// the identity state from the indexer. Skins come only from pose1, so a skin present only
        /// in pose2 is dropped. FootState is always pose1's.
        /// </summary>
        public static DancePose Interpolate(DancePose pose1, DancePose pose2, double t) {
            // These shared static scratch lists are cleared and refilled on every call, so calls
            // from more than one thread at a time would mix their entries.
            tmp_boneNames.Clear();
            tmp_States.Clear();

            foreach (string boneName in pose1.BoneNames.Length >= pose2.BoneNames.Length ? pose1.BoneNames : pose2.BoneNames) {
                BoneState q1 = pose1[boneName];
                BoneState q2 = pose2[boneName];
                tmp_boneNames.Add(boneName);
                BoneState q3 = BoneState.Interpolate(q1, q2, t);
                tmp_States.Add(q3);
            }

            string[] skinNames = pose1.SkinNames;
            SkinState[] skinStates = Array.ConvertAll(skinNames, name => {
                float w1 = pose1.GetSkinState(name).Weight;
                float w2 = pose2.GetSkinState(name).Weight;
                // Linear weight blend: w1 0.2 and w2 1 at t 0.25 gives 0.75 * 0.2 + 0.25 * 1 =
                // 0.4.
                return new SkinState((float)((1 - t) * w1 + t * w2));
            });

            CtVector3D bodyPos = CtVector3D.Lerp(pose1.BodyPosition, pose2.BodyPosition, (float)t);
            // ToArray gives the new pose its own arrays, so clearing the scratch lists on the next
            // call does not affect it.
            return new DancePose(tmp_boneNames.ToArray(), tmp_States.ToArray(), skinNames, skinStates, bodyPos) {
                FootState = pose1.FootState
            };
        }

       

        /// <summary>
        /// Builds the left-right mirror image. Each bone's state is inverted horizontally, and
        /// side-specific bones take their opposite's state. Skins are dropped, body X is negated
        /// and the grounded foot is swapped.
        /// </summary>
        public DancePose CreateInversePose() {
            List<string> resBones = new List<string>();
            List<BoneState> resStates = new List<BoneState>();

            foreach (string s in this.boneStateTable.Keys) {
                resBones.Add(s);
                // Bone names are split on '.'. Only names with at least three parts and a second
                // part of L or R are paired, so Arm.L.Upper pairs with Arm.R.Upper, while a
                // two-part name like Arm.L is mirrored in place.
                string[] arr = s.Split('.');
                
                if (arr.Length < 3) {
                    resStates.Add(this.boneStateTable[s].GetHorizontalInversion());
                } else if (arr[1].Equals("L")) {
                    string mirroredName = arr[0] + ".R";
                    for (int j = 2; j < arr.Length; j++) {
                        mirroredName += "." + arr[j];
                    }
                    // If the opposite bone is absent, the bone mirrors its own state instead.
                    if (this.boneStateTable.ContainsKey(mirroredName))
                        resStates.Add(this.boneStateTable[mirroredName].GetHorizontalInversion());
                    else
                        resStates.Add(this.boneStateTable[s].GetHorizontalInversion());
                } else if (arr[1].Equals("R")) {
                    string mirroredName = arr[0] + ".L";
                    for (int j = 2; j < arr.Length; j++) {
                        mirroredName += "." + arr[j];
                    }
                    if (this.boneStateTable.ContainsKey(mirroredName))
                        resStates.Add(this.boneStateTable[mirroredName].GetHorizontalInversion());
                    else
                        resStates.Add(this.boneStateTable[s].GetHorizontalInversion());
                } else {
                    resStates.Add(this.boneStateTable[s].GetHorizontalInversion());
                }
            }

            // Skin weights are not carried over; the body offset is mirrored in X like the bone
            // states.
            DancePose result = new DancePose(resBones.ToArray(), resStates.ToArray(), new string[0], new SkinState[0], new CtVector3D(-BodyPosition.X, BodyPosition.Y, BodyPosition.Z));
            result.FootState = FootState;
            if (result.FootState == DancePoseFootState.LeftOnGround) {
                result.FootState = DancePoseFootState.RightOnGround;
            } else if (result.FootState == DancePoseFootState.RightOnGround) {
                result.FootState = DancePoseFootState.LeftOnGround;
            }
            return result;
        }



        #endregion


        /// <summary>
        /// Scratch buffers used only by Interpolate.
        /// </summary>
        private static List<string> tmp_boneNames = new List<string>();
        private static List<BoneState> tmp_States = new List<BoneState>();
   
    }
}
