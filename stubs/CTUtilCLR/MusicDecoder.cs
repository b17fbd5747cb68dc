/*
 * Stand-in for the 3D engine's managed wrapper CTUtilCLR: its MP3 decoder. The decoding itself is
 * handed to the NLayer package; this file only turns NLayer's float samples into the PCM the
 * caller asks for: channels mixed down or duplicated, the rate changed by linear interpolation,
 * and the samples written as little-endian 16-bit signed or 8-bit unsigned integers.
 */
using System;
using NLayer;

namespace CTUtilCLR
{
    public static class MusicDecoder
    {
        /// <summary>
        /// Decodes an MP3 file to raw interleaved PCM (no WAV header) with the given number of
        /// channels, sample rate in Hz and bits per sample (16 or 8). One output channel is the
        /// average of the source channels; more output channels than source channels repeat the
        /// source channels in turn.
        /// </summary>
        public static byte[] DecodeFromMp3ToWave(string file, int channels, int sampleRate, int bits)
        {
            if (channels < 1) throw new ArgumentOutOfRangeException("channels");
            if (sampleRate < 1) throw new ArgumentOutOfRangeException("sampleRate");
            if (bits != 16 && bits != 8) throw new NotSupportedException("Only 8 and 16 bits per sample are supported.");

            int sourceRate;
            int frameCount;
            float[] mixed = readMixed(file, channels, out sourceRate, out frameCount);
            return toPcm(mixed, frameCount, channels, sourceRate, sampleRate, bits);
        }

        // Decodes the whole file into frames of the target channel count, still at the source rate.
        private static float[] readMixed(string file, int channels, out int sourceRate, out int frameCount)
        {
            using (MpegFile mpeg = new MpegFile(file))
            {
                sourceRate = mpeg.SampleRate;
                int sourceChannels = mpeg.Channels;
                if (sourceRate < 1 || sourceChannels < 1)
                {
                    throw new InvalidOperationException("Not a decodable MP3 file: " + file);
                }

                float[] buffer = new float[4096 * sourceChannels];
                float[] mixed = new float[4096 * channels];
                int filled = 0;
                frameCount = 0;
                int read;
                while ((read = mpeg.ReadSamples(buffer, filled, buffer.Length - filled)) > 0)
                {
                    filled += read;
                    int frames = filled / sourceChannels;
                    if (mixed.Length < (frameCount + frames) * channels)
                    {
                        Array.Resize(ref mixed, Math.Max(mixed.Length * 2, (frameCount + frames) * channels));
                    }

                    for (int f = 0; f < frames; f++)
                    {
                        int src = f * sourceChannels;
                        int dst = (frameCount + f) * channels;
                        if (channels == 1)
                        {
                            float sum = 0f;
                            for (int c = 0; c < sourceChannels; c++)
                            {
                                sum += buffer[src + c];
                            }
                            mixed[dst] = sum / sourceChannels;
                        }
                        else
                        {
                            for (int c = 0; c < channels; c++)
                            {
                                mixed[dst + c] = buffer[src + c % sourceChannels];
                            }
                        }
                    }
                    frameCount += frames;

                    // A partial frame left at the end of the buffer is kept for the next read.
                    int rest = filled - frames * sourceChannels;
                    Array.Copy(buffer, frames * sourceChannels, buffer, 0, rest);
                    filled = rest;
                }
                return mixed;
            }
        }

        // Resamples the frames linearly to the target rate and writes them as integer PCM.
        private static byte[] toPcm(float[] mixed, int frameCount, int channels, int sourceRate, int sampleRate, int bits)
        {
            int bytesPerSample = bits / 8;
            long outFrames = frameCount == 0 ? 0 : (long)frameCount * sampleRate / sourceRate;
            byte[] pcm = new byte[checked((int)(outFrames * channels * bytesPerSample))];

            int o = 0;
            for (long i = 0; i < outFrames; i++)
            {
                long scaled = i * sourceRate;
                int f0 = (int)(scaled / sampleRate);
                float frac = (float)(scaled % sampleRate) / sampleRate;
                int f1 = Math.Min(f0 + 1, frameCount - 1);
                for (int c = 0; c < channels; c++)
                {
                    float a = mixed[f0 * channels + c];
                    float b = mixed[f1 * channels + c];
                    float s = CtMath.Clamp(a + (b - a) * frac, -1f, 1f);
                    if (bits == 16)
                    {
                        short v = (short)Math.Round(s * 32767f);
                        pcm[o++] = (byte)(v & 0xff);
                        pcm[o++] = (byte)((v >> 8) & 0xff);
                    }
                    else
                    {
                        pcm[o++] = (byte)(128 + (int)Math.Round(s * 127f));
                    }
                }
            }
            return pcm;
        }
    }
}
