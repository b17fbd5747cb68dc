/*
 * Plain data holders for writing a movie: MovieWriteSetting bundles output size (640×480 by
 * default), paths, sound bytes, duration, split times, publish mode, alpha-mask flag and
 * watermark, while MovieWriteSettingPublishRange marks a frame and sound-index span.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Lanrovia.Common.Movie
{
    public class MovieWriteSetting
    {
        public Size Resolution = new Size(640, 480);
        public string WorkingPath = "";
        public byte[] SoundSource;
        public double Duration = 0;
        public List<double> SplitTime = new List<double>();
        public string WriteFileName;
        public MoviePublishSpan PublishMode;
        public bool WriteAlphaMask = false;
        public Bitmap WaterMark = null;
    }
    public class MovieWriteSettingPublishRange
    {
        public int StartFrameNumber = 0;
        public int EndFrameNumber = 0;
        public int StartSoundIndex = 0;
        public int EndSoundIndex = 0;
        public byte[] SoundSource = null;
        public MovieWriteSettingPublishRange()
        { }
        public MovieWriteSettingPublishRange(int startFrameNumber, int endFrameNumber, int startSoundIndex, int endSoundIndex)
        {
            this.StartFrameNumber = startFrameNumber;
            this.EndFrameNumber = endFrameNumber;
            this.StartSoundIndex = startSoundIndex;
            this.EndSoundIndex = endSoundIndex;
            // The four-argument constructor leaves SoundSource null, so sound bytes must be
            // assigned separately.
            this.SoundSource = null;
        }
    }


}
