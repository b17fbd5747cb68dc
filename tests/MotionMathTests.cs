/*
 * Pins down the numeric helpers the motions rest on: composing, slerping and mirroring bone
 * rotations, wrapping and interpolating angles, the slow-in-slow-out curve, and mapping between
 * OMP and MMD bone names.
 */
using System;
using System.Linq;
using CTUtilCLR;
using Xunit;
using static Lanrovia.Common.Tests.Motion.MotionKit;

namespace Lanrovia.Common.Tests.Motion
{
    [Collection("Motion")]
    public class MotionMathTests
    {
        [Fact]
        public void BoneStateComposesAnglesZThenYThenXAndSlerpsAndMirrors()
        {
            // qZ(90) * qX(90) is (1 + i + j + k) / 2; the other order would give -j.
            Near(new CtQuaternion(0.5f, 0.5f, 0.5f, 0.5f), new BoneState(Angle.Deg090, Angle.Deg000, Angle.Deg090).Rotate);
            // A slerp halfway between 0 and 90 degrees about Z lands on 45.
            Near(Q(0, 0, 1, 45), BoneState.Interpolate(new BoneState(Q(0, 0, 1, 0)), new BoneState(Q(0, 0, 1, 90)), 0.5).Rotate);
            // Mirroring negates the Y and Z parts of the quaternion and keeps X and W.
            Near(new CtQuaternion(0.1f, -0.2f, -0.3f, 0.9f), new BoneState(new CtQuaternion(0.1f, 0.2f, 0.3f, 0.9f)).GetHorizontalInversion().Rotate);
        }

        [Theory]
        [InlineData(370, 10)]
        [InlineData(-370, -10)]
        [InlineData(-190, 170)]
        [InlineData(180, -180)]
        [InlineData(-360, 0)]
        [InlineData(765, 45)]
        public void AngleWrapsIntoHalfOpenCircle(double degree, double expected)
        {
            // Angles wrap into [−180, 180): 180 becomes −180, −190 becomes 170, and 765 is 2 × 360
            // + 45. The radian path must agree with the degree path.
            Assert.Equal(expected, Angle.FromDegree(degree).Degree, 6);
            Assert.Equal(expected, Angle.FromRadian(Angle.DegToRad(degree)).Degree, 6);
        }

        [Fact]
        public void AngleConvertsAndInterpolatesAcrossTheSeam()
        {
            Assert.Equal(Math.PI / 2, Angle.Deg090.Radian, 9);
            Assert.Equal(270, Angle.FromDegree(-90).UnsignedDegree, 6);
            Assert.Equal(1.5 * Math.PI, Angle.FromDegree(-90).UnsignedRadian, 9);
            Assert.Equal(57.29578, Angle.RadToDeg(1), 4);
            // Plain interpolation takes the short way across the seam, so 170 and −170 meet at
            // −180. Positive goes upward, 10 + 0.5 × 340 = 180, stored as −180. Negative goes
            // downward, 10 − 0.5 × 20 = 0.
            Assert.Equal(-180, Angle.Interpolate(Angle.FromDegree(170), Angle.FromDegree(-170), 0.5).Degree, 6);
            Assert.Equal(-180, Angle.PositiveInterpolate(Angle.FromDegree(10), Angle.FromDegree(350), 0.5).Degree, 6);
            Assert.Equal(0, Angle.NegativeInterpolate(Angle.FromDegree(10), Angle.FromDegree(350), 0.5).Degree, 6);
            Assert.Equal(Angle.Deg045, Angle.Deg090 / 2);
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(0.25, 0.11)]
        [InlineData(0.5, 0.5)]
        [InlineData(0.95, 0.985)]
        [InlineData(1, 1)]
        [InlineData(2, 1)]
        public void SlowInSlowOutFollowsItsTable(float t, float expected)
        {
            // The curve is fixed at these points and clamps past 1. Convert with the two-entry
            // table {0, 10} is a plain linear map scaled by 10, clamped the same way.
            Assert.Equal(expected, ParameterConverter.ConvertSlowInSlowOut(t), 5);
            Assert.Equal(Math.Min(t, 1) * 10, ParameterConverter.Convert(t, new float[] { 0, 10 }), 4);
        }

        [Theory]
        [InlineData("上半身2", BoneNames.UPPERBODY2)]
        [InlineData("上半身２", BoneNames.UPPERBODY2)]
        [InlineData("左腕", BoneNames.L_SHOULDER)]
        [InlineData("右足", BoneNames.R_HIP)]
        [InlineData("下半身", BoneNames.LOWERBODY)]
        [InlineData("尻尾", null)]
        public void MmdBoneNamesTranslateToOmp(string mmd, string omp)
        {
            // The ASCII and the full-width digit spellings map to the same bone, and an unknown
            // name gives null.
            Assert.Equal(omp, BoneNames.TryConvertFromMmdBone(mmd));
        }

        [Fact]
        public void EveryOmpBoneButTheToesTranslatesBothWays()
        {
            string[] values = BoneNames.Values;
            // There are 57 distinct names. Only the two toes lack an MMD name, every other name
            // survives the round trip, and UPPERBODY2 is written in the full-width form.
            Assert.Equal(57, values.Distinct().Count());
            Assert.Equal(new[] { BoneNames.L_TOE, BoneNames.R_TOE }, values.Where(v => BoneNames.TryConvertToMmdBone(v) == null));
            Assert.All(values.Except(new[] { BoneNames.L_TOE, BoneNames.R_TOE }),
                v => Assert.Equal(v, BoneNames.TryConvertFromMmdBone(BoneNames.TryConvertToMmdBone(v))));
            Assert.Equal("上半身２", BoneNames.TryConvertToMmdBone(BoneNames.UPPERBODY2));
            Assert.Null(BoneNames.TryConvertToMmdBone("OMP.TAIL"));
        }
    }
}
