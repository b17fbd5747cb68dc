/*
 * Checks PCA.GetEidenValueAndVector on data with a known correlation structure, including an
 * element that never varies, and checks the Jacobi solver of MsSquareMatrix on a symmetric 3×3
 * matrix together with its progress reports.
 */
using System;
using System.Collections.Generic;
using Lanrovia.Common.Analyze;
using Xunit;

namespace Lanrovia.Common.Tests.Analyze
{
    public class AnalyzePcaTests
    {
        [Fact]
        public void DataAlongOneDirectionGivesThatDirectionFirst()
        {
            // Elements 0 and 1 move together along (1,2); element 2 varies independently of them.
            var data = new List<MsVector>
            {
                new MsVector(-1, -2, -1), new MsVector(-1, -2, 1), new MsVector(1, 2, -1), new MsVector(1, 2, 1),
            };
            var reports = new List<ComputeEventArg>();

            var pairs = PCA.GetEidenValueAndVector(data, (s, e) => reports.Add(e));

            // Elements 0 and 1 correlate fully and element 2 not at all, so the correlation matrix
            // is [[1,1,0],[1,1,0],[0,0,1]], with eigenvalues 2, 1 and 0 in descending order.
            Assert.Equal(2, pairs[0].Value, 9);
            Assert.Equal(1, pairs[1].Value, 9);
            Assert.Equal(0, pairs[2].Value, 9);
            var first = pairs[0].Vector;
            // The first eigenvector is (1,1,0)/√2 up to sign, hence the Abs and √0.5.
            Assert.Equal(Math.Sqrt(0.5), Math.Abs(first[0]), 9);
            Assert.Equal(first[0], first[1], 9);
            Assert.Equal(0, first[2], 9);
            Assert.Equal(1, Math.Abs(pairs[1].Vector[2]), 9);
            // There is one report, at step 0; its MaxElement of 1 is the largest off-diagonal
            // entry of that matrix.
            var report = Assert.Single(reports);
            Assert.Equal((0, 1.0), (report.step, report.MaxElement));
            // Element 1 is 5 in every vector and so has no variance; the smallest eigenvalue and
            // that element's weight in the first eigenvector must both come out as exactly 0.
            var flat = PCA.GetEidenValueAndVector(new List<MsVector> { new MsVector(-1, 5, -1), new MsVector(1, 5, 1), new MsVector(2, 5, 0) });
            Assert.Equal(new[] { 0.0, 0.0 }, new[] { flat[2].Value, flat[0].Vector[1] });
        }

        [Fact]
        public void JacobiGivesEigenPairsAndReportsEveryInterval()
        {
            var m = new MsSquareMatrix(3);
            m.SetRow(0, 4, 1, 2);
            m.SetRow(1, 1, 3, 0.5);
            m.SetRow(2, 2, 0.5, 5);
            var reports = new List<ComputeEventArg>();

            var vectors = MsSquareMatrix.GetEigenVectorsByJacobi(m, 1, 100, 1e-12, out MsVector values,
                (s, e) => reports.Add(e));

            for (int i = 0; i < 3; i++)
            {
                // Each eigenvector must have unit length and satisfy m·v = λv to 9 places.
                Assert.Equal(1, vectors[i].GetDistance(), 9);
                Assert.Equal(0, ((m * vectors[i]) - vectors[i] * values[i]).GetDistance(), 9);
            }
            // The eigenvalues sum to the trace, 4 + 3 + 5 = 12.
            Assert.Equal(12, values[0] + values[1] + values[2], 9);
            // The first report comes before any rotation, so its MaxElement is the largest
            // off-diagonal magnitude, 2.
            Assert.Equal(2.0, reports[0].MaxElement);
            // Each report's step equals its place in the list, so a report comes at every step,
            // and only the last one falls under the 1e-12 tolerance.
            for (int i = 0; i < reports.Count; i++)
            {
                Assert.Equal(i, reports[i].step);
                Assert.Equal(i == reports.Count - 1, reports[i].MaxElement < 1e-12);
            }
        }
    }
}
