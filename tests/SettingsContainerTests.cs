/*
 * Round-trips the binary containers of the settings and pack formats through memory streams and
 * reads the bytes back field by field. Written runs a writer and returns a reader over a copy of
 * what it wrote. Body and Container check a container's id and cut out exactly its declared
 * length, so a read cannot run into the next container. Also covers pack name fallback, the text
 * export config, and the model string and vector writers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using CTUtilCLR;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DanceMotion;
using Xunit;
using DanceLeaf = Lanrovia.Common.DanceMotion.DanceMotion;

namespace Lanrovia.Common.Tests.Settings
{
    public class SettingsContainerTests
    {
        static BinaryReader Written(Action<BinaryWriter> write)
        {
            var ms = new MemoryStream();
            write(new BinaryWriter(ms));
            // ToArray copies the bytes, so the returned reader starts at position 0 without
            // seeking the written stream.
            return new BinaryReader(new MemoryStream(ms.ToArray()));
        }

        // Reads one container (id, length, body) and returns its body.
        static byte[] Body(BinaryReader br, int id)
        {
            Assert.Equal(id, br.ReadInt32());
            return br.ReadBytes(br.ReadInt32());
        }

        /// <summary>
        /// A reader over only the body, so reading too far fails instead of consuming the next
        /// container.
        /// </summary>
        static BinaryReader Container(BinaryReader br, int id) { return new BinaryReader(new MemoryStream(Body(br, id))); }

        static string Str(BinaryReader br) { return ModelReader.ReadString(br); }

        [Fact]
        public void CameraBarrierContainerReadsBackAndCopiesKeepItsValues()
        {
            var barrier = new ChCameraBarrier("壁", new CtVector3D(1, 2, 3), new CtVector3D(0, 0, -1), 5, 6, ChCameraBarrierTargetType.Position) { BarrierType = ChCameraBarrierType.Sphere };
            var read = new ChCameraBarrier();
            // Name, position, direction, both bone indices, barrier type and target type must all
            // survive the trip.
            read.ReadFromContainer(Container(Written(barrier.WrtiteAsContainer), (int)DanceMotionEmbeddedContainer.CameraBarrier));

            var clone = read.Clone();
            var listed = ChCameraBarrier.CloneList(new List<ChCameraBarrier> { read })[0];
            var dest = new List<ChCameraBarrier> { new ChCameraBarrier() };
            ChCameraBarrier.CopyList(dest, new List<ChCameraBarrier> { read });
            // This change comes after all three copies were made. None of them sees the 9, so each
            // holds its own Position array.
            read.Position[0] = 9;
            foreach (var b in new[] { clone, listed, dest[0] })
            {
                Assert.Equal(("壁", 5, 6, ChCameraBarrierType.Sphere, ChCameraBarrierTargetType.Position), (b.Name, b.PositionBoneIndex, b.DirectionBoneIndex, b.BarrierType, b.TargetType));
                Assert.Equal(new[] { 1f, 2f, 3f, 0f, 0f, -1f }, b.Position.Concat(b.Direction));
            }
            // Lookup by name returns the list's own entry, not a copy.
            Assert.Same(dest[0], ChCameraBarrier.GetByName("壁", dest));
        }

        [Fact]
        public void MotionChangeContainerReadsBackAndBothBodiesSkipTheirPad()
        {
            var param = new DanceMotionMotionChangeParam(false, 3, 4, DanceMotionMotionChangeStartPosition.Middle);
            byte[] paramBody = Body(Written(param.WrtiteAsEmmbededMotionParamsContainer), (int)DanceMotionEmbeddedContainer.MotionChangeParams);
            var read = new DanceMotionMotionChangeParam();
            read.ReadFromEmmbededMotionParamsContainer(new BinaryReader(new MemoryStream(paramBody)));
            Assert.Equal((false, 3, 4, DanceMotionMotionChangeStartPosition.Middle), (read.IsMultiMotionChange, read.ChangeCount, read.ChangeTimes, read.StartPosition));

            // The barrier is written only to get a real body; its container id reads as 0.
            byte[] barrierBody = Body(Written(new ChCameraBarrier("b", new CtVector3D(), new CtVector3D(), 1, 2, ChCameraBarrierTargetType.Bone).WrtiteAsContainer), 0);
            // The trailing pad size set to 3, three pad bytes, then a marker.
            Func<byte[], BinaryReader> padded = b => new BinaryReader(new MemoryStream(
                b.Take(b.Length - 4).Concat(BitConverter.GetBytes(3)).Concat(new byte[] { 1, 2, 3, 42 }).ToArray()));
            // Each reader must take the pad size and skip exactly that many bytes, leaving 42 as
            // the next byte. Skipping fewer bytes would return a pad byte instead.
            var br = padded(paramBody);
            new DanceMotionMotionChangeParam().ReadFromEmmbededMotionParamsContainer(br);
            Assert.Equal(42, br.ReadByte());
            br = padded(barrierBody);
            new ChCameraBarrier().ReadFromContainer(br);
            Assert.Equal(42, br.ReadByte());
        }

        [Fact]
        public void MotionPackWritesHeaderFilesStreamsNamesAndAnalysis()
        {
            using (var dir = new SettingsTempDir())
            {
                // Two motion bodies go in ahead of the motions: one read from this file and one
                // from a memory stream.
                File.WriteAllBytes(dir.File("a.mvh"), new byte[] { 1, 2, 3 });
                var jump = new DanceLeaf("jump", 4);
                jump.SetRepresentName(MchaLanguageID.Japanese, "ジャンプ");
                jump.SetRepresentName(MchaLanguageID.English, "Jump");
                // Analysis data: version 2, one sample of six vectors, then five directions.
                jump.SetDanceMotionInformation(new DanceMotionInformation(Written(w => { w.Write(2f); w.Write(1); for (int i = 0; i < 33; i++) w.Write((float)i); }), jump));
                // A single pixel with ARGB (255, 10, 20, 30), whose bytes later appear in that
                // order.
                var thumb = new Bitmap(1, 1);
                thumb.SetPixel(0, 0, Color.FromArgb(255, 10, 20, 30));
                var pack = new MotionPack { PackVersion = 1.5f, IsRemovable = false, CompressMode = 2, Thumnail = thumb };
                pack.PackNames.AddRange(new[] { new ModelStringData(MchaLanguageID.Japanese, "パック"), new ModelStringData(MchaLanguageID.English, "Pack") });
                pack.PackDescriptions.Add(new ModelStringData(MchaLanguageID.English, "desc"));
                pack.Copyrights.Add("(c) me");
                pack.Motions.AddRange(new IDanceMotionLeaf[] { jump, new DanceLeaf("spin", 2) });
                pack.writeMotionFileNames.Add(dir.File("a.mvh"));
                pack.writeMemoryStream.Add(new MemoryStream(new byte[] { 4, 5 }));

                // Header and body are read back in the exact order written, and the last check
                // shows nothing is left over.
                var br = Written(w => { pack.WriteHeader(w, "MPKG1"); pack.WriteBodyForMoPkgWithMVH(w); });

                Assert.Equal("MPKG1", Encoding.ASCII.GetString(br.ReadBytes(5)));
                // These are the header's first four numbers; 1.5 is the PackVersion set above.
                Assert.Equal((1f, 1.5f, 2, 2), (br.ReadSingle(), br.ReadSingle(), br.ReadInt32(), br.ReadInt32()));
                // Names follow as language id and text pairs, 0 with the Japanese name and 1 with
                // the English.
                Assert.Equal((0, "パック", 1, "Pack"), (br.ReadInt32(), Str(br), br.ReadInt32(), Str(br)));
                Assert.Equal((1, 1, "desc", 1, "(c) me", false), (br.ReadInt32(), br.ReadInt32(), Str(br), br.ReadInt32(), Str(br), br.ReadBoolean()));
                Assert.Equal((1, 1), (br.ReadInt32(), br.ReadInt32()));
                Assert.Equal(new byte[] { 255, 10, 20, 30, 2, 0, 0, 0, 0 }, br.ReadBytes(9));
                // Each motion body is a container with id 0: the file's three bytes, then the
                // stream's two.
                Assert.Equal(new byte[] { 1, 2, 3 }, Body(br, 0));
                Assert.Equal(new byte[] { 4, 5 }, Body(br, 0));
                var rep = Container(br, 1);
                // There is one container 1 per motion: its name, the count of names, then language
                // and name pairs. Spin has no names set, so its own name fills both pairs.
                Assert.Equal(("jump", 2, 0, "ジャンプ", 1, "Jump"), (Str(rep), rep.ReadInt32(), rep.ReadInt32(), Str(rep), rep.ReadInt32(), Str(rep)));
                rep = Container(br, 1);
                Assert.Equal(("spin", 2, 0, "spin", 1, "spin"), (Str(rep), rep.ReadInt32(), rep.ReadInt32(), Str(rep), rep.ReadInt32(), Str(rep)));
                var info = Container(br, (int)ICommonContainerType.AnalyzeInformation);
                Assert.Equal("jump", Str(info));
                // Six vectors make 18 floats, 0 to 17, so the first direction starts at float 18
                // and its X reads 18. Adding 5 × 3 direction floats gives the 33 floats written.
                Assert.Equal(18f, new DanceMotionInformation(info, jump).InitialDirection.X);
                Assert.Equal(br.BaseStream.Length, br.BaseStream.Position);
            }
        }

        [Fact]
        public void GetPackNameFallsBackToEnglishOnly()
        {
            var pack = new MotionPack();
            pack.PackNames.AddRange(new[] { new ModelStringData(MchaLanguageID.Japanese, "パック"), new ModelStringData(MchaLanguageID.English, "Pack") });
            // Chinese has no entry and takes English. With English removed, a missing language
            // gives an empty string, not the Japanese name.
            Assert.Equal(("パック", "Pack", "Pack"), (pack.GetPackName(MchaLanguageID.Japanese), pack.GetPackName(MchaLanguageID.Chinese), pack.GetPackName(MchaLanguageID.English)));
            pack.PackNames.RemoveAt(1);
            Assert.Equal("", pack.GetPackName(MchaLanguageID.Germany));
        }

        [Fact]
        public void LoadConfigReadsAnExportConfigPastBadLines()
        {
            using (var dir = new SettingsTempDir())
            {
                using (var bmp = new Bitmap(2, 3)) bmp.Save(dir.File("thumb.png"), ImageFormat.Png);
                // Ill-formed lines are skipped. The commented line's 9 is not taken, ModelName
                // with a non-numeric id or no text adds nothing, and Extension x is passed over so
                // 3 is kept.
                string text = "# CompressMode\t9\nCompressMode\t2\nVersion\t1.5\nHeaderCheckSum\tMabc\nCopyright\tme\nModelName\t1\tGirl\nModelName\tx\tBad\n"
                    + "ModelName\t0\nThumbnailFile\tthumb.png\nExtension\tx\nExtension\t3\n";
                var cfg = new ContentWriteFormat();
                cfg.LoadConfig(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text))), dir.File("model.pmx"));

                Assert.Equal(((byte)2, 1.5f, "Mabc", (byte)3), (cfg.CompressMode, cfg.Version, cfg.HeaderCheckSum, cfg.Extension));
                Assert.Equal("me", Assert.Single(cfg.CopyRights));
                Assert.Single(cfg.ModelNames);
                Assert.Equal(("Girl", ""), (ModelStringData.GetText(MchaLanguageID.English, cfg.ModelNames), ModelStringData.GetText(MchaLanguageID.Japanese, cfg.ModelNames)));
                // The thumbnail file is found next to the given model path, so the 2 × 3 bitmap
                // loads.
                Assert.Equal(new Size(2, 3), cfg.Thumbnail.Size);
            }
        }

        [Fact]
        public void ModelWriterStringsAndVectorsReadBack()
        {
            var br = Written(w => { ModelWriter.WriteString(w, "モデルA"); ModelWriter.WriteString(w, null); ModelWriter.WriteString(w, ""); ModelWriter.WriteVector3(w, new CtVector3D(1, -2, 0.5f)); });
            // The vector's three floats take 12 of the 26 bytes, so the three strings take 14.
            Assert.Equal(26, br.BaseStream.Length);
            // A null string reads back as empty, the same as an empty one.
            Assert.Equal(("モデルA", "", ""), (Str(br), Str(br), Str(br)));
            var v = ModelReader.ReadVector3(br);
            Assert.Equal((1f, -2f, 0.5f), (v.X, v.Y, v.Z));
        }
    }
}
