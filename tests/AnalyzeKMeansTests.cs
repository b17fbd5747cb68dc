/*
 * Checks K_Means clustering on eight 2-D points in two tight squares far apart from each other,
 * and checks its distance function.
 */
using System.Linq;
using Lanrovia.Common.Analyze;
using Xunit;

namespace Lanrovia.Common.Tests.Analyze
{
    public class AnalyzeKMeansTests
    {
        [Fact]
        public void StepsUntilTheCentresStopFindTwoSeparatedGroups()
        {
            double[][] points = { new[] { 0, 0.0 }, new[] { 0.2, 0 }, new[] { 0, 0.2 }, new[] { 0.2, 0.2 },
                new[] { 5, 5.0 }, new[] { 5.2, 5 }, new[] { 5, 5.2 }, new[] { 5.2, 5.2 } };
            var elements = points.Select(p => new KMeansElemnet(0, 2) { Vector = new MsVector(p) }).ToList();
            var kMeans = new K_Means();

            kMeans.Initialize(elements, 2);
            int steps = 0;
            // Step runs until it returns 0 or less; the assert fails the test on the twentieth
            // positive step instead of looping forever.
            while (kMeans.Step() > 0)
            {
                Assert.True(++steps < 20);
            }

            // Each square must end with one shared ElementID, and the two IDs must differ.
            int low = Assert.Single(elements.Take(4).Select(e => e.ElementID).Distinct());
            int high = Assert.Single(elements.Skip(4).Select(e => e.ElementID).Distinct());
            Assert.NotEqual(low, high);
            // Each centre is the mean of its square: (0 + 0.2 + 0 + 0.2) / 4 = 0.1 on both axes;
            // rounding to 9 places drops floating-point noise.
            Assert.Equal(new[] { 0.1, 0.1 }, kMeans.CenterElements[low].Vector.Values.Select(v => System.Math.Round(v, 9)));
            Assert.Equal(new[] { 5.1, 5.1 }, kMeans.CenterElements[high].Vector.Values.Select(v => System.Math.Round(v, 9)));
        }

        [Fact]
        public void DistanceIsEuclideanAndMaxValueForDifferentCounts()
        {
            var a = new KMeansElemnet(0, 2) { Vector = new MsVector(0, 0) };

            // (0,0) to (3,4) is √(9 + 16) = 5, while elements of dimension 2 and 3 give
            // double.MaxValue instead of a distance.
            Assert.Equal(5, K_Means.GetDistance(a, new KMeansElemnet(1, 2) { Vector = new MsVector(3, 4) }));
            Assert.Equal(double.MaxValue, K_Means.GetDistance(a, new KMeansElemnet(1, 3)));
        }
    }
}
