/*
 * Holds analyzed song data (bars, beats, voice samples and repeated segments) and, in Initalize,
 * derives per-bar labels from it. Each Battuta gets segment-change, vocal and Sabi flags, then a
 * structural category such as Intro, Mero, Sabi, AfterSabi, Interlude or Conclusion. Initalize
 * must run after the lists are filled; its passes run in order because later passes read earlier
 * results. It finally groups bars into leaf groups and merges adjacent same-category leaf groups
 * into top-level groups. GetBattuta then maps a playback time to its bar.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Lanrovia.Common;
using CTUtilCLR;

namespace Lanrovia.Common.Song
{
	/// <summary>
	/// 音楽に記録されている情報(拍,区間等)。
	/// </summary>
    public class SongInformation
    {
		/// <summary>
		/// 曲ファイル名
		/// </summary>
        public string MusicFileName = "";
        public string SongName = "";
        public string Artist = "";
        public string Album = "";
       /// <summary>
	   /// 動画保存先ファイル名
	   /// </summary>
        public String SavedFileName = "";
        public double Duration = 0;
        public List<Battuta> Battutas = new List<Battuta>();
        public List<BeatInfo> Beats = new List<BeatInfo>();
        public List<VoiceInfo> VoiceList = new List<VoiceInfo>();
        public List<SegmentInfo> SegmentInfo = new List<SegmentInfo>();
        public List<BattutaGroup> LeafBattutaGroups = new List<BattutaGroup>();
        public List<BattutaGroup> TopLevelBattutaGroups = new List<BattutaGroup>();
        public bool HasContent = false;
        public bool CanPlay = true;
        public byte[] MusicContent;
        public override String ToString()
        {
            return SongName + ":" + Artist + ":" + Album + ":" + Duration;
        }
        /// <summary>
        /// Stays at its initial value unless the constructor found the music file or SetFileHash
        /// supplied a value.
        /// </summary>
        private String fileHash = "";
        public String FileHash { get { return fileHash; } }
        public SongInformation(string songName,string musicFileName)
        {
            this.SongName = songName;
            this.MusicFileName = musicFileName;
            // The hash is computed only when the path exists; a missing file leaves FileHash
            // unchanged without error.
            if (System.IO.File.Exists(musicFileName))
            {
                this.fileHash = Lanrovia.Common.Api.GetFileHashString(musicFileName, 16384);
            }
        }
        public void SetFileHash(String hash)
        {
            this.fileHash = hash;
        }
        public SongInformation()
        {
        }
        public void ReleaseResources()
        {
            // Battutas and Beats are kept; only the derived lists and each beat's spectrum data
            // are dropped, so the segment and voice data are gone if Initalize is run again.
            VoiceList.Clear();
            SegmentInfo.Clear();
            LeafBattutaGroups.Clear();
            TopLevelBattutaGroups.Clear();
            foreach (BeatInfo b in Beats)
            {
                b.SpectrumsPattern = null;
                b.subSumPeeks = null;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="isUseInitialData"></param>
        public void Initalize(bool isUseInitialData)
        {
            // Beat numbers are reassigned from list position, overwriting any earlier values.
            for (int i = 0; i < Beats.Count; i++)
            {
                Beats[i].BeatNumber = i;
            }

            // Links each bar to its successor; the last bar's NextBattuta is left as it was.
            for (int i = 0; i < Battutas.Count - 1; i++) 
            {
                Battutas[i].NextBattuta = Battutas[i + 1];
            }

            for (int i = 0; i < Battutas.Count; i++)
            {
                Battuta battuta = Battutas[i];
                bool isSegmentChange = false;
                for (int j = 0; j < this.SegmentInfo.Count; j++)
                {
                    // セグメント情報は、開始時間と終了時間を拾う事で、その区間を認識する。
                    float sStart = this.SegmentInfo[j].StartTime;
                    float sEnd = this.SegmentInfo[j].EndTime;
                    // A segment touches a bar if it starts inside it, ends inside it, or spans it;
                    // a start or end inside marks a segment change, and any touch by a segment
                    // whose Index is 0 marks the bar as Sabi below.
                    bool stFlag = (battuta.BattutaStartTime <= sStart && sStart < battuta.BattutaEndTime);
                    bool edFlag = (battuta.BattutaStartTime < sEnd && sEnd <= battuta.BattutaEndTime);
                    bool cotFlag = (sStart < battuta.StartTime && battuta.EndTime < sEnd);
                    if (stFlag | edFlag | cotFlag)
                    {
                        battuta.RepetitiveSegments.Add(
                            new RepetitiveSegmentInfo(this.SegmentInfo[j].Index, stFlag, edFlag));
                        if ((stFlag | edFlag))
                        {
                            battuta.SegmentCategory = BattutaSegmentCategory.SegmentChange;
                        }
                        if (this.SegmentInfo[j].Index == 0)
                        {
                            isSegmentChange = true;
                        }
                    }
                }
                int speakCount = 0;
                int fzSpeakCount = 0;
                foreach (VoiceInfo voice in VoiceList)
                {
                    // Voice samples are counted in the half-open window [StartTime, EndTime);
                    // isUseInitialData picks initial_F0 instead of F0 as the voiced test.
                    if (voice.Time >= battuta.StartTime && voice.Time < battuta.EndTime)
                    {
                        speakCount++;
                        if (isUseInitialData)
                        {
                            if (voice.initial_F0 > 0)
                            {
                                fzSpeakCount++;
                            }
                        }
                        else if (voice.F0 > 0)
                        {
                            fzSpeakCount++;
                        }
                    }
                }
                // A bar is vocal when more than 30% of its samples have positive pitch, so 4 of 10
                // gives 0.4 and qualifies; with no samples the ratio is 0/0, NaN, which fails the
                // test and leaves the category unchanged.
                if (((float)fzSpeakCount / (float)speakCount) > 0.30)
                {
                    battuta.VocalCategory = BattutaVocalCategory.OnVocal;
                }

                if (isSegmentChange)
                {
                    this.Battutas[i].SabiCategory = BattutaSabiCategory.Sabi;
                }
            }
			//ボーカルの刻み分け
			for (int i = 1; i < Battutas.Count - 1; i++)
			{
				// An isolated vocal bar with silent bars on both sides is demoted to OffVocal; the
				// loop skips the first and last bar, and the first is handled just below.
				if ((this.Battutas[i - 1].VocalCategory == BattutaVocalCategory.Silent) &&
					(this.Battutas[i].VocalCategory == BattutaVocalCategory.OnVocal) &&
					(this.Battutas[i + 1].VocalCategory == BattutaVocalCategory.Silent))
				{
					this.Battutas[i].VocalCategory = BattutaVocalCategory.OffVocal;
				}
			}

			if ((Battutas.Count >= 3) &&
				(this.Battutas[0].VocalCategory == BattutaVocalCategory.OnVocal) &&
				(this.Battutas[1].VocalCategory == BattutaVocalCategory.Silent) &&
				(this.Battutas[2].VocalCategory == BattutaVocalCategory.Silent))
			{
				// The first bar is demoted the same way when the next two bars are silent.
				this.Battutas[0].VocalCategory = BattutaVocalCategory.OffVocal;
			}
            
            // State carried across bars for the category pass, so each bar's category depends on
            // the bars before it.
            bool isBeforeSabi = false;
            bool isBeforeMero = false;
            bool isAfterConclusion = false;
            bool isAfterSabi = false;
            bool isSabiContinues = false;

            for (int i = 0; i < Battutas.Count; i++)
            {
                Battuta b = Battutas[i];

				if (b.SabiCategory == BattutaSabiCategory.Sabi)          // サビ開始小節に着目してカテゴリを分類。
				{
					b.Category = BattutaCategory.Sabi;
                    isBeforeSabi = true;
                    isBeforeMero = false;
                    isSabiContinues = false;
                }
                else
                {
                    if (b.VocalCategory == BattutaVocalCategory.OnVocal)
                    {
                        // A vocal bar after a Sabi becomes AfterSabi unless a Mero intervened or
                        // isSabiContinues is set; an AfterSabi bar with a segment change sets that
                        // flag, pushing the next vocal bars to Mero.
                        if ((isBeforeSabi | isAfterSabi) && !isBeforeMero && !isSabiContinues)
                        {
                            b.Category = BattutaCategory.AfterSabi;
                            isAfterSabi = true;
                        }
                        else
                        {
                            b.Category = BattutaCategory.Mero;
                            isBeforeMero = true;
                            isBeforeSabi = false;
                            isSabiContinues = false;
                        }
                        if (b.Category == BattutaCategory.AfterSabi &&
                            b.SegmentCategory == BattutaSegmentCategory.SegmentChange)
                        {
                            isSabiContinues = true;
                        }
                    }
                    else
                    {
						if (isBeforeSabi | isBeforeMero)
                        {
                            // A non-vocal bar after a Sabi or Mero becomes Conclusion only if no
                            // later bar is vocal or Sabi; once one is found, later such bars skip
                            // this scan and are also Conclusion.
                            bool areAllBehindNoneVocal = true;
                            if (!isAfterConclusion)
                            {
                                for (int j = i + 1; j < Battutas.Count; j++)
                                {
									if ((this.Battutas[j].VocalCategory == BattutaVocalCategory.OnVocal) ||
										(this.Battutas[j].SabiCategory == BattutaSabiCategory.Sabi))
                                    {
                                        areAllBehindNoneVocal = false;
                                    }
                                }
                            }
                            if (areAllBehindNoneVocal)
                            {
                                b.Category = BattutaCategory.Conclusion;
                                isAfterConclusion = true;
                            }
                            else if (isBeforeMero == true)
                            {
                                b.Category = BattutaCategory.Mero;
                            }
                            else
                            {
                                // Silence after a Sabi with more vocals to come is an Interlude;
                                // it sets isSabiContinues, so the next vocal bar is classed as
                                // Mero rather than AfterSabi.
                                b.Category = BattutaCategory.Interlude;
                                isAfterSabi = false;
                                isSabiContinues = true;
                            }
                        }
                        else
                        {
                            // Non-vocal bars before any Sabi or Mero are classed as Intro.
                            b.Category = BattutaCategory.Intro;
                        }
                    }
                }
            }

			// サビの刻み分け
			for (int i = 1; i < Battutas.Count - 1; i++)
			{
				// A single non-Sabi bar between two Sabi bars is absorbed, so Sabi, Mero, Sabi
				// becomes three Sabi; a gap of two bars is left as it is.
				if ((this.Battutas[i - 1].Category == BattutaCategory.Sabi) &&
					(this.Battutas[i].Category != BattutaCategory.Sabi) &&
					(this.Battutas[i + 1].Category == BattutaCategory.Sabi))
				{
					this.Battutas[i].Category = BattutaCategory.Sabi;
				}
			}
            // Grouping runs after the categories are final because each leaf group copies the
            // category of its first bar.
            ConstractLeafBattutaGroups();
            ConstractTopLevelBattutaGroups(0.3f);
			ConstructLipCount();
		}

        public void ConstructLipCount()
        {
        }
        /// <summary>
        /// 小節グループを作る
        /// </summary>
        public void ConstractLeafBattutaGroups()
        {
            LeafBattutaGroups.Clear();

            if (Battutas.Count < 0)
            {
                return;
            }

            // 小節を何個かグループ化する。
            BattutaGroup battutaGrp = new BattutaGroup();
            // The first group is added empty; the first bar joins it, or, if
            // IsEqualStructureBattuta rejects it, starts a new group while the empty one stays in
            // the list.
            this.LeafBattutaGroups.Add(battutaGrp);

            foreach (Battuta b in Battutas)
            {
                if (battutaGrp.IsEqualStructureBattuta(b))
                {
                    if (battutaGrp.Leaves.Count == 0)
                    {
                        battutaGrp.Category = b.Category;
                    }
                    battutaGrp.Leaves.Add(b);
                }
                else
                {
                    battutaGrp = new BattutaGroup();
                    battutaGrp.Leaves.Add(b);
                    battutaGrp.Category = b.Category;
                    this.LeafBattutaGroups.Add(battutaGrp);
                }
            }

            // When every bar ended up in one group, bars are regrouped in fixed runs of eight; 20
            // bars give groups of 8, 8 and 4, each categorized by its first bar. With no bars the
            // single empty group is cleared and the list stays empty.
            if (LeafBattutaGroups.Count == 1)
            {
                LeafBattutaGroups.Clear();

                BattutaGroup grp = null;

                for (int i = 0; i < this.Battutas.Count; i++)
                {
                    if ((i % 8) == 0)
                    {
                        grp = new BattutaGroup();
                        grp.Leaves.Add(Battutas[i]);
                        grp.Category = Battutas[i].Category;
                        this.LeafBattutaGroups.Add(grp);
                    }
                    else
                    {
                        grp.Leaves.Add(Battutas[i]);
                    }

                }
            }
        }
        /// <summary>
        /// 連続する同カテゴリの小節グループを上位グループにまとめる
        /// </summary>
        /// <param name="equalLevel"></param>
        public void ConstractTopLevelBattutaGroups(float equalLevel)
        {
            TopLevelBattutaGroups.Clear();
            // With no leaf groups the top-level list is left empty.
            if (this.LeafBattutaGroups.Count <= 0)
            {
                return;
            }

            BattutaGroup grp = new BattutaGroup();
            this.TopLevelBattutaGroups.Add(grp);
            grp.ChildGroup.Add(LeafBattutaGroups[0]);
            grp.Category = LeafBattutaGroups[0].Category;


            for (int i = 1; i < LeafBattutaGroups.Count; i++)
            {
                BattutaGroup curr = LeafBattutaGroups[i];
                BattutaGroup prev = LeafBattutaGroups[i - 1];
                // Only adjacent leaf groups are compared, so one category split by another forms
                // separate top-level groups; top-level groups hold child groups, not bars.
                if (curr.Category == prev.Category)
                {
                    grp.ChildGroup.Add(curr);
                }
                else
                {
                    grp = new BattutaGroup();
                    this.TopLevelBattutaGroups.Add(grp);
                    grp.ChildGroup.Add(curr);
                    grp.Category = curr.Category;
                }
            }
        }
        public Battuta GetBattuta(double currentTime)
        {
            // Linear scan over half-open ranges that returns the first bar containing the time, or
            // null before the first bar, after the last, or in a gap.
            foreach (Battuta b in Battutas)
            {
                if (currentTime >= b.StartTime && currentTime < b.EndTime)
                {
                    return b;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// 音楽情報における声に関する情報。
    /// </summary>
    public class VoiceInfo
    {
        /// <summary>
        /// Initalize treats a positive value of this field, or of initial_F0 when isUseInitialData
        /// is set, as voiced.
        /// </summary>
        public float F0;
        public float initial_F0;
        /// <summary>
        /// Compared against each bar's StartTime and EndTime to assign the sample to a bar.
        /// </summary>
        public float Time;
        public VoiceInfo()
        {
        }
    }
}
