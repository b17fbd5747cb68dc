/*
 * Holds one beat's time, its index within the bar and per-beat analysis values; IsBarBeat is true
 * only when BeatIndex is 1.
 */
namespace Lanrovia.Common.Song
{
    public class BeatInfo
    {
        public int BeatIndex;
        public float Time;
        
        public double PeekPowerDifference;
        public double SumPeek;
        public double[] subSumPeeks = new double[5];

        public float[] BarEstimateVector;

        public bool IsLipCount;
        public int BeatNumber;

        public BeatCategory Category;
        public bool IsBarBeat
        {
            get
            {
                return (BeatIndex == 1);
            }
        }

        public  float[,] SpectrumsPattern;


        public BeatInfo()
            : base()
        {
            Category = BeatCategory.Unknown;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves Category at the enum's zero value
        /// instead of Unknown.
        /// </summary>
        public BeatInfo(int bi, float time)
            : base()
        {
            BeatIndex = bi;           
            Time = time;
        }
    }
}
