using System.Collections.Generic;
using Lanrovia.Common.Song;

namespace Lanrovia.Common.CameraWork
{
    public enum CameraWorkEyeSightMode
    {
        NearCamera,
    }

    public enum CameraParameterCoordinateMode
    {
        Relative = 0,
        Absolute,
    }

    public enum CameraParameterCoordinateIndex
    {
        X,
        Y,
        Z,
    }

    public enum CameraParameterInterpolateType
    {
        LinerRotation,
        None,
        Smooth,
        SlowInSlowOut,
    }

    public static class TimeManager
    {
        /// <summary>
        /// The beat position of an audio time: the index of the beat at or before it plus the
        /// fraction of the way to the next beat. Outside the beat list the nearest interval is extended.
        /// </summary>
        public static double ComputeBeatTime(double seconds, List<BeatInfo> beats)
        {
            if (beats == null || beats.Count < 2)
            {
                return 0;
            }
            int i = 0;
            while (i < beats.Count - 2 && seconds >= beats[i + 1].Time)
            {
                i++;
            }
            double span = beats[i + 1].Time - beats[i].Time;
            return i + (span > 0 ? (seconds - beats[i].Time) / span : 0);
        }
    }
}
