/*
 * Checks how SongInformation.Initalize labels battutas from voice data and segments, then builds
 * leaf and top-level groups, links and lookups. It also checks WaveAnalyzer.FFT on a known cosine,
 * and registration and release in the shared MovieEncoderManager. Song builds back-to-back
 * two-second battutas starting at 0, so battuta i covers 2i to 2i+2.
 */
using System;
using System.Drawing;
using System.Linq;
using Lanrovia.Common.Movie;
using Lanrovia.Common.Song;
using Lanrovia.SongLoader;
using Xunit;

namespace Lanrovia.Common.Tests.Data
{
    public class SongInformationTests
    {
        static SongInformation Song(int battutas)
        {
            var si = new SongInformation();
            for (int i = 0; i < battutas; i++)
            {
                si.Battutas.Add(new Battuta { StartTime = 2 * i, EndTime = 2 * i + 2, BattutaStartTime = 2 * i, BattutaEndTime = 2 * i + 2 });
            }
            return si;
        }

        [Fact]
        public void InitalizeSortsBattutasIntoCategoriesAndGroups()
        {
            var si = Song(9);
            // Both beats come in numbered 7; after Initalize they are renumbered 0 and 1.
            si.Beats.AddRange(new[] { new BeatInfo(1, 0f) { BeatNumber = 7 }, new BeatInfo(2, 0.5f) { BeatNumber = 7 } });
            // Segment 0 spans 6 to 10, which covers battutas 3 and 4 and makes them Sabi.
            si.SegmentInfo.Add(new SegmentInfo { Index = 0, StartTime = 6, EndTime = 10 });
            // F0 0 counts as no voice, so battuta 0 is unvoiced. The voiced times 2.5, 4.5, 10.5
            // and 14.5 fall in battutas 1, 2, 5 and 7.
            si.VoiceList.Add(new VoiceInfo { Time = 0.5f, F0 = 0 });
            foreach (var t in new[] { 2.5f, 4.5f, 10.5f, 14.5f })
            {
                si.VoiceList.Add(new VoiceInfo { Time = t, F0 = 100 });
            }

            si.Initalize(false);

            var b = si.Battutas;
            // Traced: unvoiced start is Intro, voiced 1–2 are Mero, 3–4 are Sabi, voiced 5 after
            // Sabi is AfterSabi, unvoiced 6 is Interlude, voiced 7 is Mero again, and the final 8
            // is Conclusion.
            Assert.Equal(new[] { BattutaCategory.Intro, BattutaCategory.Mero, BattutaCategory.Mero, BattutaCategory.Sabi, BattutaCategory.Sabi,
                BattutaCategory.AfterSabi, BattutaCategory.Interlude, BattutaCategory.Mero, BattutaCategory.Conclusion }, b.Select(x => x.Category).ToArray());
            Assert.Equal(new[] { Color.Yellow, Color.LightGreen, Color.OrangeRed, Color.LightPink, Color.LightYellow, Color.LightBlue },
                new[] { 0, 1, 3, 5, 6, 8 }.Select(i => b[i].Color));
            // The two Sabi battutas mark a segment change; b[3] starts repeated segment 0 and b[4]
            // ends it.
            Assert.Equal(new[] { BattutaSegmentCategory.SegmentChange, BattutaSegmentCategory.SegmentChange, BattutaSegmentCategory.Normal }, new[] { b[3], b[4], b[5] }.Select(x => x.SegmentCategory).ToArray());
            Assert.Equal(new[] { (0, true, false), (0, false, true) }, new[] { b[3], b[4] }.Select(x => Assert.Single(x.RepetitiveSegments)).Select(r => (r.SegmentIndex, r.isStart, r.isEnd)));
            // The two Mero battutas share a leaf group, while the two Sabi battutas get one leaf
            // each.
            Assert.Equal(new[] { 1, 2, 1, 1, 1, 1, 1, 1 }, si.LeafBattutaGroups.Select(g => g.Leaves.Count));
            Assert.Equal(new[] { BattutaCategory.Intro, BattutaCategory.Mero, BattutaCategory.Sabi, BattutaCategory.AfterSabi, BattutaCategory.Interlude, BattutaCategory.Mero, BattutaCategory.Conclusion },
                si.TopLevelBattutaGroups.Select(g => g.Category).ToArray()); // Mono compares enum arrays only with arrays
            // The top-level Sabi group rejoins those two leaves, giving a length of 2.
            Assert.Equal(new[] { 1, 2, 2, 1, 1, 1, 1 }, si.TopLevelBattutaGroups.Select(g => g.GroupLength));
            Assert.Equal((b[1], (Battuta)null), (b[0].NextBattuta, b[8].NextBattuta));
            Assert.Equal(new[] { 0, 1 }, si.Beats.Select(x => x.BeatNumber));
            // A battuta's start time belongs to it but its end does not. So 2.0 gives b[1], and
            // 18.0, the end of the last battuta, gives null like -1.
            Assert.Equal(new[] { b[0], b[1], b[1], null, null }, new[] { 0.0, 2.0, 3.9, 18.0, -1.0 }.Select(si.GetBattuta));
        }

        [Theory]
        [InlineData(false, 100f, 0f, BattutaVocalCategory.OnVocal)]
        [InlineData(false, 0f, 100f, BattutaVocalCategory.OffVocal)]
        [InlineData(true, 0f, 100f, BattutaVocalCategory.OnVocal)]
        [InlineData(true, 100f, 0f, BattutaVocalCategory.OffVocal)]
        public void VoiceIsJudgedByF0OrInitialF0(bool useInitial, float f0, float initialF0, BattutaVocalCategory expected)
        {
            var si = Song(1);
            // With useInitial, initial_F0 decides instead of F0; a nonzero value means OnVocal.
            si.VoiceList.Add(new VoiceInfo { Time = 1, F0 = f0, initial_F0 = initialF0 });

            si.Initalize(useInitial);

            Assert.Equal(expected, si.Battutas[0].VocalCategory);
        }

        [Fact]
        public void SabiGapIsFilledAndAPlainSongIsGroupedByEight()
        {
            var gap = Song(3);
            // Segments of index 0 cover battutas 0 and 2; the asserts show the battuta between
            // them becomes Sabi too.
            gap.SegmentInfo.Add(new SegmentInfo { Index = 0, StartTime = 0, EndTime = 1 });
            gap.SegmentInfo.Add(new SegmentInfo { Index = 0, StartTime = 4, EndTime = 5 });
            gap.Initalize(false);
            var plain = Song(10);
            // With no segments or voice, all ten battutas are one Intro split into leaf groups of
            // 8 and 2.
            plain.Initalize(false);

            Assert.All(gap.Battutas, x => Assert.Equal(BattutaCategory.Sabi, x.Category));
            Assert.Equal(new[] { 8, 2 }, plain.LeafBattutaGroups.Select(g => g.Leaves.Count));
            var top = Assert.Single(plain.TopLevelBattutaGroups);
            Assert.Equal((BattutaCategory.Intro, 2, 10), (top.Category, top.ChildGroup.Count, top.GroupLength));
        }

        [Fact]
        public void FftFindsTheFrequencyOfACosine()
        {
            // Eight samples of one cosine period: the real output is n/2 = 4 in bins 1 and 7 and 0
            // elsewhere.
            const int bits = 3, n = 1 << bits;
            var re = Enumerable.Range(0, n).Select(i => (float)Math.Cos(2 * Math.PI * i / n)).ToArray();
            var im = new float[n];
            var outRe = new float[n];
            var outIm = new float[n];

            WaveAnalyzer.FFT(re, im, ref outRe, ref outIm, bits);
            float[] outRe2, outIm2;
            WaveAnalyzer.FFT_out(re, im, out outRe2, out outIm2, bits);

            Assert.Equal(new[] { 0, 4, 0, 0, 0, 0, 0, 4 }, outRe.Select(v => (int)Math.Round(v)));
            Assert.All(outIm, v => Assert.InRange(v, -1e-4f, 1e-4f));
            // FFT_out allocates its outputs and gives the same values as FFT into caller arrays.
            Assert.Equal(outRe, outRe2);
            var wrong = new float[n / 2];
            // An output array shorter than n makes FFT throw, and Assert.Throws requires exactly
            // Exception.
            Assert.Throws<Exception>(() => WaveAnalyzer.FFT(re, im, ref wrong, ref outIm, bits));
        }

        class Encoder : IMovieEncoder
        {
            /// <summary>
            /// Counts calls so the test can see how often the manager released it.
            /// </summary>
            public int Released;
            public void ReleaseResources() { Released++; }
        }

        [Fact]
        public void MovieEncodersAreRegisteredOnceListedAndReleased()
        {
            var manager = MovieEncoderManager.Manager;
            var encoder = new Encoder();

            manager.RegisterMovieEncoder(encoder);
            manager.RegisterMovieEncoder(encoder);
            // The manager is shared, so the count is read instead of assumed.
            int count = manager.EncoderCount;
            Assert.Equal(1, Enumerable.Range(0, count).Count(i => manager[i] == encoder));
            // The newest registration is at the last index.
            Assert.Same(encoder, manager.GetEncoder(count - 1));
            manager.UnRegisterMovieEncoder(encoder);
            Assert.Equal(count - 1, manager.EncoderCount);
            manager.RegisterMovieEncoder(encoder);
            // Releasing calls this encoder's ReleaseResources once and leaves the registry empty.
            manager.ReleaseResources();

            Assert.Equal((1, 0), (encoder.Released, manager.EncoderCount));
        }
    }
}
