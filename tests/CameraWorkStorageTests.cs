/*
 * Covers CameraWorkMaker laying library camera works over beat lists, and
 * TimeManager.ComputeBeatTime turning seconds into fractional beats. It also covers the binary and
 * text forms of CameraWorkContainer and CameraWorkParameter, checked by writing read-back or
 * cloned objects again and comparing the bytes or text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CTUtilCLR;
using Lanrovia.Common.CameraWork;
using Lanrovia.Common.Song;
using Xunit;

namespace Lanrovia.Common.Tests.CameraWork
{
    public class CameraWorkStorageTests
    {
        // count beats 0.5 s apart, bar positions 1..4 starting at firstIndex.
        private static List<BeatInfo> Beats(int count, int firstIndex)
        {
            // The position is (i + firstIndex − 1) % 4 + 1, so firstIndex 3 gives 3, 4, 1, 2, 3,
            // and so on.
            return Enumerable.Range(0, count).Select(i => new BeatInfo((i + firstIndex - 1) % 4 + 1, i * 0.5f)).ToList();
        }

        [Fact]
        public void MakerPicksAlternatingClonesAtBarBeats()
        {
            var libCam = new CtCameraController();
            var lib = new List<AbstractCameraWork>
            {
                new AutoTraceCameraWork(libCam) { TraceDelay = 7, CameraEyeSightDelay = 100, IsResetPosition = true, LerpWithMusicTime = true },
                new AutoTraceCameraWorkForMiniChar(libCam) { CameraEyeSightDelay = 100, IsResetPosition = true, LerpWithMusicTime = true },
            };
            var cam = new CtCameraController();

            // 33 beats at 0.5 s apart run from 0 to 16 s, and every fourth beat, at position 1,
            // starts a bar.
            List<CameraWorkContainer> works = new CameraWorkMaker().MakeCameraWork(Beats(33, 1), lib, cam);

            // Works start every 8 beats, that is every 4 s, from beat 0 through the last beat, 32.
            Assert.Equal(new[] { 0.0, 4, 8, 12, 16 }, works.Select(w => w.StartTime));
            Assert.Equal(new[] { 0.0, 8, 16, 24, 32 }, works.Select(w => w.StartBeatTime));
            for (int i = 0; i < works.Count; i++)
            {
                AbstractCameraWork w = works[i].CameraWork;
                Assert.Equal("CameraWork" + i, works[i].Name);
                // Each work is a copy of a library entry bound to cam, not to the library's
                // controller, and it carries over the entry's delay and flag settings.
                Assert.Same(cam, w.CameraCtrl);
                Assert.DoesNotContain(w, lib);
                Assert.Equal((100, true, true), (w.CameraEyeSightDelay, w.IsResetPosition, w.LerpWithMusicTime));
                Assert.True(!(w is AutoTraceCameraWork) || ((AutoTraceCameraWork)w).TraceDelay == 7);
                // Neighbouring works never share a type name, so with two library entries they
                // alternate.
                Assert.True(i == 0 || works[i - 1].CameraWorkTypeName != works[i].CameraWorkTypeName);
            }
        }

        [Fact]
        public void MakerStartsAtFirstBarBeatAndRunsShortWorksOnceOrTwice()
        {
            var cam = new CtCameraController();
            var lib = new List<AbstractCameraWork> { new ParameterCameraWork(cam) { BeatCount = 4 } };

            List<CameraWorkContainer> works = new CameraWorkMaker().MakeCameraWork(Beats(64, 3), lib, cam);

            // The first beat at bar position 1 is index 2, since Beats(64, 3) starts at positions
            // 3 and 4.
            Assert.Equal(2, works[0].StartBeatTime);
            for (int i = 1; i < works.Count; i++)
            {
                // With BeatCount 4, consecutive starts are 4 or 8 beats apart, so each work runs
                // once or twice.
                Assert.Contains(works[i].StartBeatTime - works[i - 1].StartBeatTime, new[] { 4.0, 8.0 });
            }
        }

        [Theory]
        [InlineData(1.0, 0)]
        [InlineData(1.5, 0.5)]
        [InlineData(2.25, 1.5)]
        [InlineData(3.5, 2.5)]
        [InlineData(4.5, 3)]
        [InlineData(0.5, -0.5)]
        [InlineData(5.5, 3.5)]
        public void ComputeBeatTimeCountsBeatsAndExtendsEndIntervals(double seconds, double beat)
        {
            // Beats 0 to 3 fall at 1, 2, 2.5 and 4.5 s, and between two beats the value is linear:
            // 3.5 s is halfway through 2.5 to 4.5 s, giving 2.5. Before the first beat the first
            // interval's length is used (0.5 s gives −0.5), and after the last beat the last
            // interval's length is used (5.5 s gives 3 + 1/2 = 3.5).
            var beats = new List<BeatInfo> { new BeatInfo(1, 1f), new BeatInfo(2, 2f), new BeatInfo(3, 2.5f), new BeatInfo(4, 4.5f) };
            Assert.Equal(beat, TimeManager.ComputeBeatTime(seconds, beats), 6);
        }

        /// <summary>
        /// Builds one configured work per type name; ParameterCameraWork.TypeName falls through to
        /// the code after the switch. There the two keys differ in interpolation type, coordinate
        /// modes, rotation flag and target bone, so a byte-equal round trip covers each of these
        /// fields.
        /// </summary>
        private static AbstractCameraWork Make(string kind, CtCameraController cam)
        {
            switch (kind)
            {
                case AutoTraceCameraWork.TypeName:
                    return new AutoTraceCameraWork(cam) { TargetBoneName = "Head", IsLockCameraHeight = false, TraceDelay = 7 };
                case AutoTraceCameraWorkForMiniChar.TypeName:
                    return new AutoTraceCameraWorkForMiniChar(cam) { TargetBoneName = "Head", IsLockCameraHeight = false };
                case LinearCameraWork.TypeName:
                    return new LinearCameraWork(cam) { TargetBoneName = "Hips", StartPos = new CtVector3D(1, 2, 3), EndPos = new CtVector3D(4, 5, 6), BeatCount = 12 };
            }
            var work = new ParameterCameraWork(cam) { BeatCount = 6 };
            var k0 = Cw.Key(0, 0, -10, 30, CameraParameterInterpolateType.Smooth);
            k0.TargetCoordinateMode[1] = CameraParameterCoordinateMode.Absolute;
            var k1 = Cw.Key(10, 0, 0, 50, CameraParameterInterpolateType.SlowInSlowOut);
            k1.SetPositionCoordinateMode(CameraParameterCoordinateMode.Absolute);
            k1.InterpolateConsiderRotate = true;
            k1.TargetBoneName = "Head";
            work.AddParameter(k0, 0);
            work.AddParameter(k1, 0.5f);
            return work;
        }

        private static byte[] Save(CameraWorkContainer c)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            c.WriteToBinary(bw);
            // Flush comes before ToArray so that everything the writer has taken is in the stream.
            bw.Flush();
            return ms.ToArray();
        }

        [Theory]
        [InlineData(AutoTraceCameraWork.TypeName)]
        [InlineData(AutoTraceCameraWorkForMiniChar.TypeName)]
        [InlineData(LinearCameraWork.TypeName)]
        [InlineData(ParameterCameraWork.TypeName)]
        public void ContainerSavesReadsAndClonesEveryKind(string kind)
        {
            AbstractCameraWork work = Make(kind, new CtCameraController());
            work.CameraEyeSightDelay = 100;
            work.IsResetPosition = true;
            work.LerpWithMusicTime = true;
            byte[] saved = Save(new CameraWorkContainer(12.5, "cw", work) { StartBeatTime = 2.5 });
            var other = new CtCameraController();

            // The container is read back bound to a different controller, and the clone is made
            // from a fresh container around the same work.
            CameraWorkContainer read = CameraWorkContainer.ReadFromBinary(new BinaryReader(new MemoryStream(saved)), other);
            CameraWorkContainer clone = new CameraWorkContainer(12.5, "cw", work) { StartBeatTime = 2.5 }.Clone(other);

            foreach (CameraWorkContainer c in new[] { read, clone })
            {
                Assert.Equal(kind, c.CameraWorkTypeName);
                Assert.Same(other, c.CameraWork.CameraCtrl);
                // Both must write exactly the bytes of the original, which checks every saved
                // field at once.
                Assert.Equal(saved, Save(c));
            }
            // TraceDelay is asserted on the clone itself, apart from the byte comparison.
            Assert.True(!(work is AutoTraceCameraWork) || ((AutoTraceCameraWork)clone.CameraWork).TraceDelay == 7);
        }

        [Fact]
        public void ContainerReadsBackAStartBeatWhoseBytesAreNotText()
        {
            var c = new CameraWorkContainer(0, "cw", Make(LinearCameraWork.TypeName, new CtCameraController())) { StartBeatTime = 27.3 };
            byte[] saved = Save(c);

            // The read value is compared exactly, with no precision argument, so the double must
            // come back unchanged.
            Assert.Equal(27.3, CameraWorkContainer.ReadFromBinary(new BinaryReader(new MemoryStream(saved)), new CtCameraController()).StartBeatTime);
        }

        [Fact]
        public void ParameterTextFormReadsBackUpToEndTag()
        {
            var p = Cw.Key(1.5f, -2, 3, 37.5, CameraParameterInterpolateType.Smooth);
            p.FrameNumber = 0.25f;
            p.Target = new CtVector3D(0, 20, 0);
            p.TargetCoordinateMode[1] = CameraParameterCoordinateMode.Absolute;
            p.InterpolateConsiderRotate = true;
            var text = new StringWriter();
            p.Write(text);

            var read = new CameraWorkParameter();
            // A line follows the parameter's text; FieldOfView staying 37.5 instead of 99 shows
            // that Read stops at the end tag.
            read.Read(new StringReader(text + "FieldOfView\t99\n"));

            var again = new StringWriter();
            read.Write(again);
            Assert.StartsWith(CameraWorkParameter.BeginTag, text.ToString());
            // Writing the read parameter again must reproduce the original text, which checks
            // every field that Write emits.
            Assert.Equal(text.ToString(), again.ToString());
            Assert.Equal(37.5, read.FieldOfView);
        }
    }
}
