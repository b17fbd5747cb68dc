/*
 * Plays a chain of dance motions as one sequence, or instead a fixed array of poses sampled at a
 * frame rate taken from an OMM file. In Sequence mode, GetPose walks the motions by beat count. It
 * sets each leaf motion's mirroring flag from horizontalArray just before reading it, and during
 * the last beat of each motion it blends into the next motion's first pose. In PoseArray mode,
 * GetPose interpolates between neighbouring poses by time. Name encodes the chain as
 * colon-separated text that CreateMotionSequenceFromDanceText parses back, and
 * CreateMotionSequenceWithEmmbededMotions builds a variant by swapping in replacement motions of
 * the same length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common;
using Lanrovia.Common.CommonFormats;

namespace Lanrovia.Maker
{
    /// <summary>
    /// 複数のDanceMotionをつなげたシーケンスデータ
    /// コマとコマの間ではポーズの補完を行う
    /// 
    /// シーケンスモードは、コマごとの繰り返し指定のデータか、任意のポーズを指定した特殊なデータか
    /// 
    /// </summary>
    public class  DanceMotionAutoLerpSequence : DanceMotionSequence
    {

        /// <summary>
        /// Set by the constructor to Sequence for motion lists or PoseArray for OMM data; every
        /// pose lookup branches on it.
        /// </summary>
        DanceMotionSequenceMode mode;
        /// <summary>
        /// Holds one mirroring flag per slot, indexed in parallel with Motions, so it must be at
        /// least as long as Motions. It is never set in PoseArray mode.
        /// </summary>
        bool[] horizontalArray;
        /// <summary>
        /// Only assigned in PoseArray mode.
        /// </summary>
        DancePose[] dancePoses;

        /// <summary>
        /// Frames per second used to turn audio time into a pose index; it stays 15 unless the OMM
        /// constructor replaces it.
        /// </summary>
        double fps = 15;

        /// <summary>
        /// Reused by Name and cleared at the start of each call.
        /// </summary>
        StringBuilder sb = new StringBuilder();

        /// <summary>
        /// モーションリストを受け取る
        /// </summary>
        /// <param name="motions"></param>
        public DanceMotionAutoLerpSequence(IDanceMotion[] motions)
            : base(motions)
        {
            mode = DanceMotionSequenceMode.Sequence;
            horizontalArray = new bool[motions.Length];
            // All slots start out unmirrored.
            for (int i = 0; i < horizontalArray.Length; i++)
            {
                horizontalArray[i] = false;
            }

        }

        public DanceMotionAutoLerpSequence(IDanceMotion[] motions, bool[] hArray)
            : base(motions)
        {
            mode = DanceMotionSequenceMode.Sequence;
            // The caller's array is stored by reference, so later changes to it change this
            // sequence's mirroring.
            horizontalArray = hArray;
        }

        public override bool RequireBeatTime
        {
            // In PoseArray mode, the value passed to GetPose is treated as audio time in seconds
            // rather than beats.
            get { return mode == DanceMotionSequenceMode.Sequence; }
        }

        public DanceMotionAutoLerpSequence(CmOmmFile ommFIle)
            : base(new IDanceMotion[0])
        {
            // The base gets an empty motion list, so the Motions-based paths cannot be used in
            // this mode.
            fps = ommFIle.DanceFrameRate;
            dancePoses = ommFIle.Poses.ToArray();
            mode = DanceMotionSequenceMode.PoseArray;
        }

        public DancePose GetPoseFromPoseArray(double audioTime)
        {
            // Zero and negative times clamp to the first pose, which also keeps left from going
            // negative.
            if (audioTime <= 0)
            {
                return this.FirstPose;
            }
            // Example: at fps 15 and audioTime 1.1, index is 16.5, so the result is the pose
            // halfway between dancePoses[16] and dancePoses[17]. Once right reaches the array
            // length, the last pose is held.
            double index = audioTime * fps;
            int left = (int)Math.Floor(index);
            int right = left + 1;
            double parm = index - left;
            if (right >= dancePoses.Length)
            {
                return this.LastPose;
            }
            return DancePose.Interpolate(dancePoses[left], dancePoses[right], parm);
        }

        public override DancePose FirstPose
        {
            get
            {
                // In Sequence mode, slot 0's mirroring flag is applied before its first pose is
                // read.
                return mode == DanceMotionSequenceMode.PoseArray ? dancePoses[0] : MirroredSlot(0).FirstPose;
            }
        }

        public override DancePose LastPose
        {
            get
            {
                return mode == DanceMotionSequenceMode.PoseArray ? dancePoses[dancePoses.Length - 1] : MirroredSlot(Motions.Length - 1).LastPose;
            }
        }

        /// <summary>
        /// i番目のコマのモーションを、そのコマの反転指定にして返す
        /// </summary>
        private IDanceMotion MirroredSlot(int i)
        {
            // A leaf motion keeps its mirroring flag on the motion object itself. The same object
            // from the manager's list can fill several slots with different flags, so the flag
            // must be set just before each read. Non-leaf motions are returned unchanged.
            var leaf = this.Motions[i] as IDanceMotionLeaf;
            if (leaf != null)
            {
                leaf.IsHorizontialInversed = horizontalArray[i];
            }
            return this.Motions[i];
        }

        /// <summary>
        /// カウント時間に基づいてポーズを取得する
        /// </summary>
        /// <param name="beatTime"></param>
        /// <returns></returns>
        public override DancePose GetPose(double beatTime)
        {
            if (mode == DanceMotionSequenceMode.PoseArray)
            {
                return this.GetPoseFromPoseArray(beatTime);
            }
            // When the loop ends, sum is the beat at which the chosen motion starts. index
            // defaults to the last motion.
            double sum = 0;
            int index = this.Motions.Length - 1;
            /// 横反転とかを行ってから求める
            for (int i = 0; i < this.Motions.Length; i++)
            {
                var motion = this.Motions[i];
                var leaf = motion as IDanceMotionLeaf;
                if (leaf != null)
                {
                    leaf.IsHorizontialInversed = horizontalArray[i];
                }
                // The last motion also catches any time past the end, so it then receives a local
                // time larger than its BeatCount. Example: with beat counts 4, 8 and 4, beatTime 6
                // stops at i = 1 with sum = 4.
                if (beatTime < sum + motion.BeatCount || i == this.Motions.Length - 1)
                {
                    index = i;
                    break;
                }
                sum += motion.BeatCount;
            }

            /// シーケンスの境界でない部分はそのまま帰す

            if (index + 1 < this.Motions.Length)
            {

                // Blending starts one beat before the chosen motion ends. Continuing the example,
                // motion 1 covers beats 4 to 12, so a beatTime above 11 blends toward motion 2's
                // first pose, while 6 returns motion 1's own pose.
                if (beatTime > sum + this.Motions[index].BeatCount - 1)
                {
                    // rate rises from 0 toward 1 across that final beat and is eased by
                    // ConvertSlowInSlowOut; for example, beatTime 11.5 gives a raw rate of 0.5.
                    float rate = (float)(beatTime - (sum + this.Motions[index].BeatCount - 1));
                    var nextMotion = this.Motions[index + 1];
                    var nmLeaf = nextMotion as IDanceMotionLeaf;
                    if (nmLeaf != null)
                    {
                        nmLeaf.IsHorizontialInversed = horizontalArray[index + 1];
                    }

                    // The next slot's flag is set before its FirstPose is read, and the current
                    // slot's flag is set again afterwards. Both slots may hold the same motion
                    // object with different flags, so this order matters.
                    var nextpose = nextMotion.FirstPose;
                    var currentLeaf = this.Motions[index] as IDanceMotionLeaf;
                    if (currentLeaf != null)
                    {
                        currentLeaf.IsHorizontialInversed = horizontalArray[index];
                    }

                    var pose = DancePose.Interpolate(this.Motions[index].GetPose(beatTime - sum), nextpose, ParameterConverter.ConvertSlowInSlowOut(rate));
                    // The blended pose's foot state is set to Auto rather than taken from either
                    // source pose.
                    pose.FootState = DancePoseFootState.Auto;
                    return pose;
                }
                else
                {
                    var currentLeaf = this.Motions[index] as IDanceMotionLeaf;
                    if (currentLeaf != null)
                    {
                        currentLeaf.IsHorizontialInversed = horizontalArray[index];
                    }
                    return this.Motions[index].GetPose(beatTime - sum);
                }
            }
            else
            {
                 // The last motion has no successor, so it is never blended.
                 var currentLeaf = this.Motions[index] as IDanceMotionLeaf;
                 if (currentLeaf != null)
                 {
                     currentLeaf.IsHorizontialInversed = horizontalArray[index];
                 }
                return this.Motions[index].GetPose(beatTime - sum);
            }
                

         

           
        }

        /// <summary>
        /// シーケンス名を返す
        /// </summary>
        public override string Name
        {
            get
            {
                // The F3 text is the prefix and the motion count, followed by beat count, name and
                // mirror flag for each motion, all joined by colons. Two motions give
                // prefix:2:b:n:f:b:n:f, which CreateMotionSequenceFromDanceText reads back with a
                // stride of 3, starting at field 3.
                sb.Remove(0, sb.Length);
                for (int i = 0; i < this.Motions.Length; i++)
                {
                    sb.AppendFormat(":{0}:{1}:{2}", Motions[i].BeatCount, Motions[i].Name, horizontalArray[i]);
                }
                return "DanceMotionAutoLerpSequence_F3:" + Motions.Length + sb.ToString();
            }
        }
        public override string ToString()
        {

            return Name;

        }

        /// <summary>
        /// モーションリストを返す
        /// </summary>
        /// <returns></returns>
        public List<IDanceMotion> GetMotionList()
        {
            // Returns a fresh list, so callers can replace its entries without touching this
            // sequence's Motions array.
            List<IDanceMotion> dmls = new List<IDanceMotion>();
            dmls.AddRange(Motions);
            return dmls;

        }


        /// <summary>
        /// テキスト文字列情報からシーケンスを作る
        /// </summary>
        /// <param name="danceText"></param>
        /// <returns></returns>
        static public DanceMotionAutoLerpSequence CreateMotionSequenceFromDanceText(string danceText)
        {
            var mManager = LanroviaDataManager.GetManager();
            List<IDanceMotion> motions = new List<IDanceMotion>();
            DanceMotionAutoLerpSequence retMotion = null;
            // Three formats are recognised by their first field. Text with fewer than three
            // fields, or with any other first field, returns null.
            string[] fields = danceText.Split(new char[] { ':' });
            if (fields.Length > 2)
            {
                // This unsuffixed format treats every field from index 2 onward as a motion name
                // and gives no mirroring flags.
                if (fields[0].Equals("DanceMotionAutoLerpSequence"))
                {
                    /// ３番目以降にそのまま各データが入ってるはず
                    for (int i = 2; i < fields.Length; i++)
                    {
                        bool find = false;
                        foreach (var item in mManager.MotionList)
                        {
                            // Names are matched exactly against the manager's motion list, and the
                            // first match wins.
                            if (item.Name.Equals(fields[i]))
                            {
                                motions.Add(item);
                                find = true;
                                break;
                            }
                        }
                        if (!find)
                        {
                            // An unknown name aborts the whole parse. The exception message is
                            // Api.GetMD5String of that name rather than the name itself.
                            throw new Exception(Api.GetMD5String(fields[i]));
                        }
                    }
                    retMotion = new DanceMotionAutoLerpSequence(motions.ToArray());
                }
                else if (fields[0].Equals("DanceMotionAutoLerpSequence_F2"))
                {
                    // F2 reads motion names at fields 3, 5, 7 and so on, and ignores the fields in
                    // between; mirroring defaults to off.
                    for (int i = 3; i < fields.Length; i += 2)
                    {
                        bool find = false;
                        foreach (var item in mManager.MotionList)
                        {
                            if (item.Name.Equals(fields[i]))
                            {
                                motions.Add(item);
                                find = true;
                                break;
                            }
                        }
                        if (!find)
                        {
                            throw new Exception(Api.GetMD5String(fields[i]));
                        }
                    }
                    retMotion = new DanceMotionAutoLerpSequence(motions.ToArray());
                }
                else if (fields[0].Equals("DanceMotionAutoLerpSequence_F3"))
                {
                    List<bool> flags = new List<bool>();
                    // F3 reads a name at fields 3, 6, 9 and so on, with its flag in the following
                    // field. Beat counts come from the matched motions, not from the text.
                    for (int i = 3; i < fields.Length; i += 3)
                    {
                        bool find = false;
                        foreach (var item in mManager.MotionList)
                        {
                            if (item.Name.Equals(fields[i]))
                            {
                                motions.Add(item);
                                // bool.Parse accepts the True and False that Name writes. A
                                // missing flag field, or any other text there, throws.
                                flags.Add(bool.Parse(fields[i + 1]));
                                find = true;
                                break;
                            }
                        }
                        if (!find)
                        {
                            throw new Exception(Api.GetMD5String(fields[i]));
                        }
                    }
                    retMotion = new DanceMotionAutoLerpSequence(motions.ToArray(), flags.ToArray());
                }
            }
            return retMotion;

        }

        static Random rand = new Random();

        /// <summary>
        /// ベースのシーケンス内のモーションを、挿入モーションとランダムに入れ替える
        /// </summary>
        /// <param name="baseMotion"></param>
        /// <param name="emMotions"></param>
        /// <param name="changeCount"></param>
        /// <param name="changeTimes"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        static public DanceMotionAutoLerpSequence CreateMotionSequenceWithEmmbededMotions(IDanceMotion baseMotion, List<DanceMotion> emMotions, int changeCount, int changeTimes, DanceMotionMotionChangeStartPosition pos)
        {
            // Only an auto-lerp sequence can be varied; any other base motion gives null.
            var baseSequence = baseMotion as DanceMotionAutoLerpSequence;
            if (baseSequence == null)
            {
                return null;
            }
            var mManager = LanroviaDataManager.GetManager();

            // The swaps work on a copy of the base's motion list, so the base sequence itself is
            // left unchanged.
            List<IDanceMotion> motions = baseSequence.GetMotionList();
            if (emMotions.Count > 0)
            {
                // Each of the changeCount rounds picks one replacement motion and one target
                // motion, then swaps occurrences of the target.
                for (int j = 0; j < changeCount; j++)
                {
                    DanceMotion srcMotion = null;
                    IDanceMotion targetMotion = null;
                    // Up to 10 random replacement picks are tried. If none of them finds a target,
                    // that round changes nothing.
                    int selectTry = 10;
                    int tryIndex = 0;

                    int startIndex = 0;
                    // Middle starts both the search and the swaps halfway along, for example at
                    // index 4 of 9 motions. Any position other than Start or Middle falls through
                    // with 0, the same as Start.
                    switch (pos)
                    {
                        case DanceMotionMotionChangeStartPosition.Start:
                            startIndex = 0;
                            break;
                        case DanceMotionMotionChangeStartPosition.Middle:
                            startIndex = motions.Count / 2;
                            break;
                        default:
                            break;
                    }
                    do
                    {
                        // ランダムに挿入するモーションを探す
                        srcMotion = emMotions[rand.Next(emMotions.Count)];
                        // 挿入するモーションと
                        // コマ数の同じ、なおかつ、挿入モーションリスト内に含まれていないモーション
                        for (int i = startIndex; i < motions.Count; i++)
                        {
                            // A target must not already be a replacement, so a swapped slot is
                            // never swapped again. It must also have the same beat count, which
                            // keeps the sequence's total beats unchanged.
                            if (!emMotions.Contains(motions[i] as DanceMotion)
                                && motions[i].BeatCount == srcMotion.BeatCount)
                            {
                                targetMotion = motions[i];
                                break;
                            }
                        }
                        tryIndex++;

                    } while (targetMotion == null && tryIndex < selectTry);

                    // 挿入モーションと入れ替え対象のモーションが見つかったとき
                    if (srcMotion != null && targetMotion != null)
                    {
                        int chanceCount = 0;
                        //すべて同じモーションと交換するかどうかはchangeTimesによって指定可能とする
                        for (int i = startIndex; i < motions.Count; i++)
                        {
                            if (motions[i] == targetMotion)
                            {
                                motions[i] = srcMotion;
                                chanceCount++;
                            }
                            // A positive changeTimes stops after that many replacements in the
                            // round. A negative value replaces every occurrence from startIndex
                            // onward.
                            if (changeTimes >= 0 && chanceCount >= changeTimes)
                            {
                                break;
                            }
                        }
                    }


                }
            }
            // Mirroring flags are copied from the base by position, so a slot keeps its flag when
            // its motion is swapped. The ?. passes null through when the base has no flag array.
            return new DanceMotionAutoLerpSequence(motions.ToArray(), (bool[])baseSequence.horizontalArray?.Clone());
        }


    }
}
