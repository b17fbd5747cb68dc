/*
 * Defines an immutable marker for a span's membership in a repeated segment, carrying start and
 * end flags, and a plain record of a segment's index and time range.
 */
using System;

namespace Lanrovia.Common.Song
{
    public class RepetitiveSegmentInfo
    {
        public readonly bool isStart;
        public readonly bool isEnd;
        public readonly int SegmentIndex;
        public RepetitiveSegmentInfo(int index, bool start, bool end)
        {
            SegmentIndex = index;
            isStart = start;
            isEnd = end;
        }
    }

    public class SegmentInfo
    {
        public int Index;
        public float StartTime;
        public float EndTime;
    }
}
