/*
 * Drives the facial controller by stepping time and reads morph weights back from the stub model
 * it writes to. Covers self-blinking, winks and how a closed eye state blocks them, key-frame
 * animations interpolated per line, and automatic lip shapes that move the vowel morphs toward
 * each kana's weights. Each test gets a fresh model and controller, since xUnit builds a new class
 * instance per test.
 */
using System.Linq;
using CTUtilCLR;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Model;
using Lanrovia.Stubs;
using Xunit;

namespace Lanrovia.Common.Tests.Settings
{
    public class FacialAnimationTests
    {
        readonly StubDanceModel model = new StubDanceModel();
        readonly CmFacialController face;

        public FacialAnimationTests() { face = new CmFacialController(model); }

        float Morph(string name) { return model.GetMorphParam(name); }

        [Fact]
        public void ControllerBlinksByItselfAndWinks()
        {
            // Half a second in, no blink has started yet.
            face.Step(0.5);
            Assert.False(face.IsPlayingAnimation);
            // After 1.1 s a blink has begun: 0.03 s later the morph is half closed, at 0.06 s it
            // is fully closed, and 0.1 s after that it is open again.
            face.Step(0.6);
            face.Step(0.03);
            Assert.Equal(0.5f, Morph("まばたき"), 3);
            face.Step(0.03);
            Assert.Equal(1f, Morph("まばたき"), 3);
            face.Step(0.1);
            Assert.Equal(0f, Morph("まばたき"));
            Assert.False(face.IsPlayingAnimation);

            face.StartLeftWink();
            // The right wink is ignored while the left one plays, so only ウィンク reaches 1.
            face.StartRightWink();
            face.Step(0.12);
            Assert.Equal((1f, 0f), (Morph("ウィンク"), Morph("ウィンク右")));
            // 0.2 s on, the left wink is over, and a new right wink can start.
            face.Step(0.2);
            Assert.Equal(0f, Morph("ウィンク"));
            face.StartRightWink();
            face.Step(0.12);
            Assert.Equal(1f, Morph("ウィンク右"));
        }

        [Fact]
        public void ClosedEyesStopBlinksAndWinksUntilOpened()
        {
            face.StartLeftWink();
            face.Step(0.12);
            // Closing the eyes clears the running wink at once; the まばたき morph then shows the eyes
            // as closed.
            face.EyeState = CmModelEyeState.EyeClosed;
            Assert.Equal(0f, Morph("ウィンク"));
            face.Step(0.1);
            Assert.Equal(1f, Morph("まばたき"));

            // Long after the wink, winks still do not start while the eyes stay closed.
            face.Step(5);
            face.StartLeftWink();
            Assert.False(face.IsPlayingAnimation);
            Assert.Equal(CmModelEyeState.EyeClosed, face.EyeState);

            face.SetEyeState(CmModelEyeState.EyeOpened);
            face.Step(0.2);
            Assert.Equal(0f, Morph("まばたき"));
            // With self-blinking off, 20 s pass with no animation, while winks remain allowed.
            face.IsEnableMabatashi = false;
            face.Step(20);
            face.Step(0.05);
            Assert.False(face.IsPlayingAnimation);
            Assert.True(face.IsWinkable);
        }

        [Fact]
        public void ParameterAnimationSetsLinesFromTheirKeyFrames()
        {
            // Key frames sit at 0.2, 0.6 and 0.8 of a one-second animation; the line for あ has no
            // key frames, and the start still succeeds.
            var anim = new CmParameterFacialAnimation { Duration = 1 };
            var line = new CmFacialAnimationLine { MorphName = "お" };
            foreach (var k in new[] { new[] { 0.2f, 0.2f }, new[] { 0.6f, 1f }, new[] { 0.8f, 0.5f } })
            {
                line.KeyFrames.Add(new CmFacialAimationFrame { FramePosition = k[0], Level = k[1] });
            }
            anim.AnimationLines.Add(line);
            anim.AnimationLines.Add(new CmFacialAnimationLine { MorphName = "あ" });
            Assert.True(face.StartAnimation(anim));

            var levels = new float[5];
            // The times reached are 0.1, 0.4, 0.7, 0.9 and 1.1. Before the first key the first
            // level holds (0.2); 0.4 is halfway from 0.2 to 1 (0.6); 0.7 is halfway from 1 to 0.5
            // (0.75); past the last key 0.5 holds, and it is still set after the animation ends.
            double[] steps = { 0.1, 0.3, 0.3, 0.2, 0.2 };
            for (int i = 0; i < steps.Length; i++)
            {
                face.Step(steps[i]);
                levels[i] = Morph("お");
            }
            Assert.Equal(new[] { 0.2f, 0.6f, 0.75f, 0.5f, 0.5f }, levels, new FloatNear());
            Assert.False(face.IsPlayingAnimation);
        }

        class FloatNear : System.Collections.Generic.IEqualityComparer<float>
        {
            /// <summary>
            /// The tolerance absorbs single-precision rounding in the interpolation.
            /// </summary>
            public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-4; }
            /// <summary>
            /// A constant hash keeps floats that compare equal within tolerance in the same bucket.
            /// </summary>
            public int GetHashCode(float f) { return 0; }
        }

        // A model that lacks the え morph.
        class NoEModel : IDanceModel
        {
            public readonly StubDanceModel Inner = new StubDanceModel();
            public void CleanPose() { }
            public void SetPose(DancePose pose) { }
            public void UpdateMatrices() { }
            public CtVector3D GetBonePosition(string boneName) { return CtVector3D.Zero; }
            public CtVector3D RotateVectorByBone(CtVector3D v, string boneName) { return v; }
            /// <summary>
            /// Every other morph is forwarded to the inner stub, so writes meant for え are dropped.
            /// </summary>
            public bool IsHasMorph(string name) { return name != "え" && Inner.IsHasMorph(name); }
            public void SetMorphParam(string name, float weight) { if (name != "え") Inner.SetMorphParam(name, weight); }
            public void UpdateMorph() { }
        }

        [Theory]
        [InlineData("か", true, 0.36f, 0, 0, 0, 0)]
        [InlineData("し", true, 0, 0.32f, 0, 0, 0)]
        [InlineData("ゅ", true, 0, 0, 0.4f, 0, 0)]
        [InlineData("て", true, 0, 0, 0, 0.4f, 0)]
        [InlineData("て", false, 0, 0.16f, 0, 0, 0.2f)]
        [InlineData("ぽ", true, 0, 0, 0, 0, 0.36f)]
        [InlineData("ん", true, 0, 0, 0, 0, 0)]
        public void AutoLipMovesTowardTheVowelsWeights(string text, bool hasE, float a, float i, float u, float e, float o)
        {
            var noE = new NoEModel();
            // The expected weights are read from whichever stub the target writes into.
            IDanceModel target = hasE ? (IDanceModel)model : noE;
            StubDanceModel read = hasE ? model : noE.Inner;
            // A single call from all-zero morphs is made, so the expected values are that first
            // step; without え, て is spread over い and お instead.
            face.AutoLip(new CmLip { Text = text }, target);
            Assert.Equal(new[] { a, i, u, e, o }, new[] { "あ", "い", "う", "え", "お" }.Select(read.GetMorphParam), new FloatNear());
        }

        [Fact]
        public void AutoLipSmoothsAndFallsBackWithoutALip()
        {
            var lip = new CmLip { Text = "あ" };
            // The expected values fit v' = 0.6·v + 0.36 for あ: 0.36 after one call and 0.6·0.36 +
            // 0.36 = 0.576 after two; with a null lip only the decay remains, 0.6·0.576 = 0.3456.
            face.AutoLip(lip, model);
            face.AutoLip(lip, model);
            Assert.Equal(0.576f, Morph("あ"), 4);
            face.AutoLip(null, model);
            Assert.Equal(0.3456f, Morph("あ"), 4);
        }
    }
}
