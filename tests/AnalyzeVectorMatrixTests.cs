/*
 * Checks MsVector and MsMatrix arithmetic with small hand-worked numbers. It also checks that
 * operators return new objects and leave their operands unchanged, and that mismatched sizes give
 * null or 0 rather than an exception.
 */
using Lanrovia.Common.Analyze;
using Xunit;

namespace Lanrovia.Common.Tests.Analyze
{
    public class AnalyzeVectorMatrixTests
    {
        [Fact]
        public void VectorStatisticsAndOperatorsLeaveTheirOperandsAlone()
        {
            var a = new MsVector(1, 3);
            var b = new MsVector(2, 6);

            Assert.Equal(System.Math.Sqrt(10), a.GetDistance(b), 12);
            Assert.Equal(5, new MsVector(3, 4).GetDistance(), 12);
            // For a = (1,3) and b = (2,6): mean 2, variance ((1−2)² + (3−2)²)/2 = 1, and
            // covariance ((−1)(−2) + (1)(2))/2 = 2, with both divided by n, not n − 1.
            Assert.Equal((2.0, 1.0, 2.0), (a.Average, a.Variance, MsVector.GetCovariance(a, b)));
            Assert.Equal(new[] { 3.0, 9 }, (a + b).Values);
            Assert.Equal(new[] { 1.0, 3 }, (b - a).Values);
            Assert.Equal(new[] { 2.0, 4 }, (a + 1).Values);
            Assert.Equal(new[] { 0.0, 2 }, (a - 1).Values);
            Assert.Equal(new[] { 2.0, 6 }, (a * 2).Values);
            Assert.Equal(new[] { 1.0, 3 }, (b / 2).Values);
            // The vector product is the dot product: 1·2 + 3·6 = 20.
            Assert.Equal(20, a * b);
            var n = (MsVector)a.Clone();
            n.Normalize();
            // Normalize standardises: (1,3) minus its mean 2, divided by its standard deviation 1,
            // gives (−1,1).
            Assert.Equal(new[] { -1.0, 1 }, n.Values);
            Assert.Equal(new[] { 1.0, 3 }, a.Values);
            Assert.Equal(new[] { 2.0, 6 }, b.Values);
        }

        [Fact]
        public void MismatchedVectorLengthsGiveNullOrZero()
        {
            var a = new MsVector(1, 3);
            var c = new MsVector(1, 2, 3);

            Assert.Null(a + c);
            Assert.Null(a - c);
            Assert.Equal(0.0, a * c);
            Assert.Equal(0.0, a.GetDistance(c));
            Assert.Equal(0.0, MsVector.GetCovariance(a, c));
        }

        [Fact]
        public void MatrixSumsProductsAndMatrixTimesVector()
        {
            var m = new MsMatrix(3, 2);
            m.SetRow(0, 1, 2);
            m.SetRow(1, 3, 4);
            m.SetRow(2, 5, 6);
            var t = new MsMatrix(2, 3);
            // t gets m's rows as its columns, so t is m transposed and t·m sums products of m's
            // columns: 1+9+25 = 35, 2+12+30 = 44, 4+16+36 = 56.
            t.SetCol(0, 1, 2);
            t.SetCol(1, 3, 4);
            t.SetCol(2, 5, 6);

            var p = t * m;
            Assert.Equal(new[] { 35.0, 44, 44, 56 }, new[] { p[0, 0], p[0, 1], p[1, 0], p[1, 1] });
            Assert.Equal(new[] { 3.0, 7, 11 }, (m * new MsVector(1, 1)).Values);
            Assert.Equal(new[] { 9.0, 12 }, (t * new MsVector(1, 1, 1)).Values);
            // 2m − 1 gives s[2,1] = 2·6 − 1 = 11, and (0 + 4)·3/2 gives 6 in every cell.
            var s = (m + m) - 1;
            Assert.Equal((3, 2, 1.0, 11.0), (s.Rows, s.Cols, s[0, 0], s[2, 1]));
            var d = ((m - m) + 4) * 3 / 2;
            Assert.Equal(6.0, d[1, 0]);
            Assert.Equal(2.0, m[0, 1]);

            // Shapes that don't fit give null: 3×2 plus 2×3, 3×2 times 3×2, and 3×2 times a
            // 3-vector.
            Assert.Null(m + t);
            Assert.Null(m - t);
            Assert.Null(m * m);
            Assert.Null(m * new MsVector(1, 1, 1));
        }

        [Fact]
        public void GetMaxElementFindsTheLargestOffDiagonalMagnitude()
        {
            var m = new MsMatrix(3, 3);
            m.SetRow(0, 9, 1, 0);
            m.SetRow(1, 2, 9, 0);
            m.SetRow(2, -3, 0, 9);

            // Diagonal entries are skipped and signs are ignored, so −3 at row 2, column 0 beats 2
            // and 1.
            Assert.Equal(3.0, m.GetMaxElement(out int row, out int col));
            Assert.Equal((2, 0), (row, col));
        }
    }
}
