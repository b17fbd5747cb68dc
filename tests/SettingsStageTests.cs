/*
 * Checks AbstractStageModel through a minimal Stage subclass. It covers how loadStageSetting
 * parses "Key:value:…" lines into lighting, backgrounds, falling-object settings and background
 * colour, and that numbers are parsed with a point whatever the current culture. It also covers
 * how permission bits and per-language warning messages are exposed, and what ranges
 * StageDropObject.InitParams fills.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using CTUtilCLR;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.Model;
using Xunit;

namespace Lanrovia.Common.Tests.Settings
{
    public class SettingsStageTests
    {
        /// <summary>
        /// Exposes the protected fields and loader of AbstractStageModel, and stubs every abstract
        /// member with a do-nothing value.
        /// </summary>
        class Stage : AbstractStageModel
        {
            public Stage(uint permission, params ModelStringData[] warnings)
            {
                permissionFlags = permission;
                outputWarningMessage.AddRange(warnings);
            }

            /// <summary>
            /// Writes two ints, the line count as uint, then each line through
            /// ModelWriter.WriteString, and hands that stream to loadStageSetting.
            /// </summary>
            public void Load(params string[] lines)
            {
                var ms = new MemoryStream();
                var bw = new BinaryWriter(ms);
                bw.Write(125);
                bw.Write(0);
                bw.Write((uint)lines.Length);
                foreach (string line in lines) ModelWriter.WriteString(bw, line);
                // The bytes are copied into a new stream so the reader starts at position 0 rather
                // than at the writer's end.
                loadStageSetting(new BinaryReader(new MemoryStream(ms.ToArray())));
            }

            public override void RenderModel(CtGraphicsInterface gi) { }
            public override void RenderLightEffect(CtGraphicsInterface gi) { }
            public override void AnimateStage() { }
            public override int ThumbnailTextureIndex { get { return 0; } }
            public override void LoadResource(CtGraphicsInterface gi) { }
            public override void ReleaseResource() { }
            public override string ContentFileName { get { return "stage.stg"; } }
            public override string ThumbnailFileName { get { return ""; } }
            public override bool IsUserSettable { get { return true; } }
        }

        [Fact]
        public void StageSettingSetsLightingBackgroundsDropObjectAndColour()
        {
            var stage = new Stage(0xFFFFFFFF);
            // The second Lighting line has an extra field and "Unknown:1" has an unknown key; the
            // asserts show neither changes the result.
            stage.Load("Lighting:night", "Lighting:a:b", "BackGroundImage:0.5:sky.png", "BackGroundImage:2:far.png", "DropObjectImage:100:0.2:petal.png",
                "DropObjectSpeedRange:-1:1:-2:-0.5:-0.1:0.1", "DropObjectSpace:50:120:-5:1", "BackGroundColor:1:0.5:0.25:2", "Unknown:1");

            Assert.Equal("night", stage.LightingModeName);
            // Both background lines are kept in order, each with BackGroundTextureIDNumber -1.
            Assert.Equal(new[] { "0.5 sky.png -1", "2 far.png -1" }, stage.StageBackGroundList.Select(b => b.TranslateScale + " " + b.FileName + " " + b.BackGroundTextureIDNumber));
            var drop = stage.DropObject;
            Assert.Equal((100, 0.2f, "petal.png", -1), (drop.ObjectCount, drop.ObjectSize, drop.FileName, drop.ObjectTextureIndex));
            // The speed-range fields go per axis, minimum then maximum. So "-1:1:-2:-0.5:-0.1:0.1"
            // gives minimum (-1, -2, -0.1) and maximum (1, -0.5, 0.1).
            Assert.Equal((-1f, -2f, -0.1f, 1f, -0.5f, 0.1f), (drop.MinSpeedRange.X, drop.MinSpeedRange.Y, drop.MinSpeedRange.Z, drop.MaxSpeedRange.X, drop.MaxSpeedRange.Y, drop.MaxSpeedRange.Z));
            // DropObjectSpace fields map in order to field scale, create height, delete height and
            // ground height.
            Assert.Equal((50f, 120f, -5f, 1f), (drop.ObjectFieldScale, drop.ObjectCreateHeight, drop.ObjectDeleteHeight, drop.ObjectGroundHeight));
            // The colour fields 0.5, 0.25 and 2 become 127, 63 and 255. So 127.5 and 63.75 are
            // truncated, and 510 is held at 255.
            Assert.Equal(Color.FromArgb(255, 127, 63, 255), stage.BackGroundColor);
            Assert.True(stage.IsUseDropObject);
            stage.IsUseDropObject = false;
            // Turning IsUseDropObject off discards the drop object entirely.
            Assert.Null(stage.DropObject);
        }

        [Fact]
        public void StageSettingReadsItsPointWhereTheCultureWritesAComma()
        {
            var culture = CultureInfo.CurrentCulture;
            // German formats 0.5 as "0,5", so this would fail if the loader parsed with the
            // current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var stage = new Stage(0);
                stage.Load("BackGroundImage:0.5:sky.png");
                Assert.Equal(0.5f, stage.StageBackGroundList.Single().TranslateScale);
            }
            finally
            {
                // CurrentCulture belongs to the test thread and is restored even when the assert
                // fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DropObjectLinesNeedTheImageLineFirst()
        {
            var stage = new Stage(0);
            // With no DropObjectImage line before them, the speed and space lines create nothing.
            stage.Load("DropObjectSpeedRange:-1:1:-2:-0.5:-0.1:0.1", "DropObjectSpace:50:120:-5:1");
            Assert.Null(stage.DropObject);
            Assert.False(stage.IsUseDropObject);
            // The background colour stays at its default of 125, 125, 125 when no BackGroundColor
            // line is given.
            Assert.Equal(Color.FromArgb(255, 125, 125, 125), stage.BackGroundColor);
        }

        [Theory]
        [InlineData(0u, false, false)]
        [InlineData(1u, true, false)]
        [InlineData(2u, false, true)]
        [InlineData(0xFFFFFFFFu, true, true)]
        public void PermissionFlagsAllowPhotoAndMovie(uint flags, bool photo, bool movie)
        {
            // Bit 1 allows photos and bit 2 allows movies, as the four rows show.
            var stage = new Stage(flags);
            Assert.Equal((photo, movie), (stage.IsAllowShotPhoto, stage.IsAllowRecordMovie));
        }

        [Fact]
        public void OutputWarningMessageIsPickedByLanguage()
        {
            var stage = new Stage(0, new ModelStringData(MchaLanguageID.Japanese, "注意"), new ModelStringData(MchaLanguageID.English, "Note"));
            Assert.True(stage.IsHasOutputWarningMessage);
            // A language with no message gives an empty string, not null.
            Assert.Equal(("注意", "Note", ""), (stage.GetOutputWarningMessage(MchaLanguageID.Japanese), stage.GetOutputWarningMessage(MchaLanguageID.English), stage.GetOutputWarningMessage(MchaLanguageID.Chinese)));
            Assert.False(new Stage(0).IsHasOutputWarningMessage);
        }

        [Fact]
        public void InitParamsFillsRandomArraysOnlyWhenEnabled()
        {
            // Fifty objects, with both random features on.
            var drop = new StageDropObject { ObjectCount = 50, IsEnableObjectAngle = true, IsEnableAmplitude = true };
            drop.InitParams();
            Assert.All(new[] { drop.ObjectAngles, drop.ObjectRoteteSpeeds, drop.ObjectAmplitude, drop.ObjectWaveSpeed, drop.ObjectWavePhase }, a => Assert.Equal(50, a.Length));
            // Angles and wave phases fall within 0 to 2π.
            Assert.All(drop.ObjectAngles.Concat(drop.ObjectWavePhase), v => Assert.InRange(v, 0, 2 * System.Math.PI));
            // Rotation speeds fall within about ±0.07, amplitudes within 0.001 to 0.05, and wave
            // speeds within 0.01 to 0.1.
            Assert.All(drop.ObjectRoteteSpeeds, v => Assert.InRange(v, -0.0699f, 0.0699f));
            Assert.All(drop.ObjectAmplitude, v => Assert.InRange(v, 0.001f, 0.05f));
            Assert.All(drop.ObjectWaveSpeed, v => Assert.InRange(v, 0.01f, 0.1f));
            // More than one distinct amplitude shows each object gets its own random value.
            Assert.True(drop.ObjectAmplitude.Distinct().Count() > 1);

            drop.IsEnableObjectAngle = drop.IsEnableAmplitude = false;
            drop.InitParams();
            // With both features off, InitParams sets all five arrays to null rather than leaving
            // the old ones.
            Assert.All(new[] { drop.ObjectAngles, drop.ObjectRoteteSpeeds, drop.ObjectAmplitude, drop.ObjectWaveSpeed, drop.ObjectWavePhase }, Assert.Null);
        }
    }
}
