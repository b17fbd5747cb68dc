/*
 * A dance motion stored as an array of poses spread evenly over BeatCount beats, sampled by linear
 * interpolation between neighbouring poses. The constructor hashes the name, beat count and pose
 * rotations into MotionHash and precomputes a mirrored copy of every pose. IsHorizontialInversed
 * switches the current array between the plain and mirrored poses, and GetPose, FirstPose and
 * LastPose read from that current array. Analysis information is likewise kept in a plain and a
 * mirrored form, and the getter returns the one matching the mirror state. Display names per
 * language fall back to English, then to Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.Model;
using CTUtilCLR;

namespace Lanrovia.Common.DanceMotion
{
    public class DanceMotion : IDanceMotionLeaf
    {
        private int indexInMotionPack;
        public int IndexInMotionPack
        {
            get { return indexInMotionPack; }
            set { indexInMotionPack = value; }
        }

        private MotionPack parentMotionPack;
        public MotionPack ParentMotionPack
        {
            get { return parentMotionPack; }
            set { parentMotionPack = value; }
        }

        private DancePose[] invPoses;
        private bool isHInv = false;
        /// <summary>
        /// The setter also points cPoses at the matching array. The constructor sets it once so
        /// that cPoses is filled before any pose is read.
        /// </summary>
        public bool IsHorizontialInversed { 
            get { return isHInv; }
            set { isHInv = value;
                if (isHInv)
                {
                    cPoses = invPoses;
                }
                else
                {
                    cPoses = Poses;
                }
            } }

        private DancePose[] cPoses;

        /// <summary>
        /// The unmirrored poses as given to the constructor; only the array reference is readonly.
        /// </summary>
        public readonly DancePose[] Poses;

        //ダンスモーション情報
        DanceMotionInformation dmi=null;
        DanceMotionInformation invDmi = null;



        public DanceMotion(string name, int beatCount)
            :this(name, beatCount, null, null)
        {
            IsHorizontialInversed = false;
        }

        string motionName = "";
        string motionHash = "motion";
        //表示用の名前一覧
        System.Collections.Generic.Dictionary<MchaLanguageID, string> repNames = new Dictionary<MchaLanguageID, string>();
        public DanceMotion(string name, int beatCount, DancePose[] poses, DanceModelInfo sourceModel)
        {
            this.BeatCount = beatCount;
            // A null poses argument becomes an empty array.
            this.Poses = poses ?? new DancePose[0];
            this.Tags = new string[0];
            this.motionName = name;

            //md5計算してハッシュ値登録
            StringBuilder hashSrc = new StringBuilder();
            hashSrc.Append(motionName);
            hashSrc.Append(beatCount);
            hashSrc.Append(Poses.Length);
            foreach (DancePose pose in Poses)
            {
                hashSrc.Append(pose.FootState.ToString());
                foreach (string boneName in pose.BoneNames)
                {
                    BoneState state = pose[boneName];
                    // The four rotation components of each bone are summed into one number before
                    // being appended, so the hash sees that sum rather than each component.
                    hashSrc.Append(state.Rotate.X + state.Rotate.Y + state.Rotate.Z + state.Rotate.W);
                }
            }
            // MotionHash is fixed here and does not follow later changes such as mirroring or
            // Tags.
            motionHash = Api.GetMD5String(hashSrc.ToString());
            this.SourceDanceModel = sourceModel;

            this.invPoses = new DancePose[Poses.Length];
            for (int i = 0; i < this.Poses.Length; i++)
            {
                // Mirrored poses are built once here, so switching the mirror state later costs
                // nothing.
                this.invPoses[i] = this.Poses[i].CreateInversePose();
            }
            IsHorizontialInversed = false;
        }

        public DanceMotion(DanceMotion src, string name, DancePose[] poses)
            : this(name, src.BeatCount, poses, src.SourceDanceModel)
        {
            this.Tags = src.Tags;
            IsHorizontialInversed = false;
        }

        bool isRepeatable=false;

        public int BeatCount { get; private set; }

        public DanceModelInfo SourceDanceModel { get; private set; }

        public virtual DancePose GetPose(double beatTime)
        {

            // While the parent pack is crypt-locked, a pose with only the bone names and state
            // CryptLocked is returned instead of motion data.
            if (parentMotionPack != null && parentMotionPack.IsCryptLocked)
            {
                DancePose pose = new DancePose(this.FirstPose.BoneNames);
                pose.PoseState = DancePoseState.CryptLocked;
                return pose;
            }

            if(isHInv)
            {
                cPoses = invPoses;
            }
            else
            {
                cPoses = Poses;
            }

            // Beat times at or outside 0 and BeatCount clamp to the first and last pose.
            if (beatTime <= 0.0)
            {
                return FirstPose;
            }
            if (beatTime >= BeatCount)
            {
                return LastPose;
            }
            //区間

            double interval = ((double)(cPoses.Length - 1) * beatTime) / (double)BeatCount;

            //負のマージン
            int leftInd = (int)Math.Floor(interval);
            //正のマージン
            int rightInd = leftInd + 1;

            // interval maps beat time onto pose indices. With three poses over two beats, beat 1.5
            // gives interval 1.5, so poses 1 and 2 are blended with weight 0.5.
            double beatBetween = interval - leftInd;

            // For beat times inside the range this only triggers with a single pose: interval is
            // 0, rightInd is 1, and that one pose is returned.
            if (rightInd >= cPoses.Length)
            {
                return cPoses[cPoses.Length - 1];
            }

            return DancePose.Interpolate(cPoses[leftInd], cPoses[rightInd], beatBetween);
        }


        public virtual DancePose FirstPose
        {
            get { return cPoses[0]; }
        }
        public virtual DancePose LastPose
        {
            get { return  cPoses[cPoses.Length -1]; }
        }

        public virtual void CreateDanceMotionInformation(Lanrovia.Common.Model.IDanceModel model, IDanceMotionInformationFactory factory)
        {
            // Information is computed once; later calls, even with another model, reuse it until
            // RemoveDanceMotionInformation clears it.
            if (dmi == null)
            {
                // 反転していない状態で解析し、反転状態は元に戻す
                bool inversed = isHInv;
                // The analysis runs on unmirrored poses, its mirrored form is derived from it, and
                // the caller's mirror state is then restored.
                IsHorizontialInversed = false;
                dmi = factory.CreateDanceMotionInformation(model, this);
                invDmi = dmi.CreateHorizontalInversion();
                IsHorizontialInversed = inversed;
            }
        }

        public virtual void RemoveDanceMotionInformation(Lanrovia.Common.Model.IDanceModel model)
        {
            dmi = null;
            invDmi = null;
        }
        public virtual DanceMotionInformation GetDanceMotionInformation(Lanrovia.Common.Model.IDanceModel model)
        {

            // The model argument is not used. The result is null until Create or
            // SetDanceMotionInformation has run.
            if (!isHInv)
                return dmi;
            else
                return invDmi;
        }

        public virtual void SetDanceMotionInformation(DanceMotionInformation dmi)
        {
            this.dmi = dmi;
            // The mirrored form is derived at once, so dmi must be non-null.
            this.invDmi = dmi.CreateHorizontalInversion();
        }

        public virtual string Name
        {
            get { return motionName; }
        }
        public virtual bool IsRepeatable
        {
            get { return isRepeatable; }
            set { isRepeatable = value; }
        }
        public string[] Tags { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public string MotionHash
        {
            get { return motionHash; }
        }

        public string GetRepresentName(MchaLanguageID langId)
        {
            // Lookup order: the requested language, then English, then Name.
            if (repNames.ContainsKey(langId))
            {
                return repNames[langId];
            }
            else
            {
                if (repNames.ContainsKey(MchaLanguageID.English))
                {
                    return repNames[MchaLanguageID.English];
                }
                else
                {
                    return this.Name;
                }
            }
        }
        public void SetRepresentName(MchaLanguageID langId, string name)
        {
            // An existing name for the language is replaced.
            if (repNames.ContainsKey(langId))
            {
                repNames.Remove(langId);
            }
            repNames.Add(langId, name);
        }

        public bool RequireBeatTime
        {
            get { 
                return true;
            }
        }
    }
}
