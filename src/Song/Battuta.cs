/*
 * Represents one time span of a song, with the beats it contains, its classification labels,
 * analysis features and the dance motion assigned to it. The constructor sets every label to a
 * neutral default (normal segment, off vocal, not sabi, unknown category) for later analysis to
 * overwrite. NextBattuta links spans into a chain, and RepetitiveSegments records which repeated
 * segments the span belongs to; BattutaGroup compares these lists when grouping spans. Color turns
 * the category into a display colour.
 */
using System;
using Lanrovia.Common.Analyze;
using System.Drawing;
using Lanrovia.Common.DanceMotion;
using System.Collections.Generic;

namespace Lanrovia.Common.Song
{
    public class Battuta
    {
        public float StartTime;
        public float EndTime;

        public BattutaSegmentCategory SegmentCategory { get; set; }
        public BattutaVocalCategory VocalCategory { get; set; }

        public BattutaSabiCategory SabiCategory { get; set; }
        public BattutaCategory Category { get; set; }

        public void SetLipCount(bool lc)
        {
            // Sets the flag on every beat currently in Beats; beats added afterwards keep whatever
            // value they were given.
            foreach (BeatInfo b in Beats)
            {
                b.IsLipCount = lc;
            }
        }

        public List<BeatInfo> Beats = new List<BeatInfo>();        
        public Battuta NextBattuta;
        public int BattutaIndex;
        public float BattutaStartTime;
        public float BattutaEndTime;

        public MsVector featureVector = new MsVector(1);
        public double[] SubSumPeeks = new double[5];

        public int MotionRepeatCount;
        public double specPowerSum;

        public double SumPeek;

        public MsVector FeatureVector
        {
            get { return featureVector; }
            set { featureVector = value; }
        }

        public List<RepetitiveSegmentInfo> RepetitiveSegments = new List<RepetitiveSegmentInfo>();

        public Battuta()
        {
            SegmentCategory = BattutaSegmentCategory.Normal;
            VocalCategory = BattutaVocalCategory.OffVocal;
            SabiCategory = BattutaSabiCategory.NotSabi;
            Category = BattutaCategory.Unknown;
        }

        public string GetRepetitiveSegmentsString()
        {
            string result = "";
            foreach (var r in RepetitiveSegments)
            {
                // Each index is followed by an underscore, so segments 0 and 3 give "0_3_" and an
                // empty list gives "".
                result += r.SegmentIndex + "_";
            }
            return result;
        }

        public IDanceMotion AssignedDanceMotion;
        public float Span
        {
            // Not clamped: StartTime 10.0 and EndTime 12.5 give 2.5, and a reversed pair gives a
            // negative span.
            get { return EndTime - StartTime; }
        }
        public float LastBeatTime
        {
            get
            {
                // Needs at least one beat; with an empty Beats list the index becomes -1 and the
                // access throws.
                return Beats[Beats.Count - 1].Time;
            }
        }

        /// <summary>
        /// 種別により表示色を変更する
        /// </summary>
        public Color Color
        {
            get
            {
                // LightGray is kept for Unknown and for any category without a case below.
                Color color = Color.LightGray;
                switch (Category)
                {
                    case BattutaCategory.Intro: color = Color.Yellow;break;
                    case BattutaCategory.Mero: color = Color.LightGreen; break;
                    case BattutaCategory.Sabi: color = Color.OrangeRed; break;
                    case BattutaCategory.Interlude: color = Color.LightYellow; break;
                    case BattutaCategory.AfterSabi: color = Color.LightPink; break;
                    case BattutaCategory.Conclusion: color = Color.LightBlue; break;
                    case BattutaCategory.Silent: color = Color.Gray; break;
                }
                return color;
            }
        }

        public int SpectrumsPatternNumber;
        public float[,] SpectrumsPattern;
    }
}
