/*
 * A square matrix with the two steps of PCA: the correlation matrix of a set of data vectors, and
 * its eigenvalues and eigenvectors by the Jacobi method.
 */
using System;
using System.Collections.Generic;

namespace Lanrovia.Common.Analyze
{
    public class MsSquareMatrix : MsMatrix
    {
        public MsSquareMatrix(int nSize) : base(nSize, nSize)
        {
        }

        /// <summary>
        /// Correlation coefficients between the elements of the data vectors: entry (i, j) is the
        /// correlation of element i and element j over all the vectors, so the diagonal is 1. An
        /// element with no variance gives NaN in its row and column.
        /// </summary>
        public static MsSquareMatrix CalcurateCorrelationMatrix(List<MsVector> dataList)
        {
            int nDim = dataList[0].Count;
            // One vector per element holding that element of every data vector, normalized so that
            // its covariance with another is their correlation.
            MsVector[] columns = new MsVector[nDim];
            for (int i = 0; i < nDim; i++)
            {
                columns[i] = new MsVector(dataList.Count);
                for (int n = 0; n < dataList.Count; n++)
                {
                    columns[i][n] = dataList[n][i];
                }
                // An element that never varies has no correlation with the others: its column
                // stays zero.
                if (dataList.Exists(d => d[i] != dataList[0][i]))
                {
                    columns[i].Normalize();
                }
                else
                {
                    columns[i] = new MsVector(dataList.Count);
                }
            }
            MsSquareMatrix result = new MsSquareMatrix(nDim);
            for (int i = 0; i < nDim; i++)
            {
                for (int j = 0; j < nDim; j++)
                {
                    result[i, j] = MsVector.GetCovariance(columns[i], columns[j]);
                }
            }
            return result;
        }

        /// <summary>
        /// Diagonalizes the symmetric matrix by Jacobi rotations, each zeroing the largest
        /// off-diagonal element, until that element is below eps or nMaxStep rotations are done.
        /// Returns the eigenvectors, element i belonging to eigenValues[i], in no particular order.
        /// When eh is given it is called before the first rotation and every nReportInterval
        /// rotations after it, with the step count and the largest off-diagonal element.
        /// </summary>
        public static MsVector[] GetEigenVectorsByJacobi(MsSquareMatrix matrix, int nReportInterval,
            int nMaxStep, double eps, out MsVector eigenValues, ComputeEventHandler eh)
        {
            int n = matrix.Rows;
            MsMatrix a = matrix.Clone();
            // Product of the rotations; its columns become the eigenvectors.
            MsMatrix v = new MsMatrix(n, n);
            for (int i = 0; i < n; i++)
            {
                v[i, i] = 1.0;
            }

            for (int step = 0; step < nMaxStep; step++)
            {
                int p, q;
                double dMax = a.GetMaxElement(out p, out q);
                if (eh != null && step % nReportInterval == 0)
                {
                    eh(matrix, new ComputeEventArg { step = step, MaxElement = dMax });
                }
                if (dMax < eps) break;

                // Rotation angle that zeroes a[p, q], taking the smaller of the two solutions.
                double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
                double t = 1.0 / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                if (theta < 0) t = -t;
                double c = 1.0 / Math.Sqrt(t * t + 1);
                double s = t * c;

                double apq = a[p, q];
                a[p, p] -= t * apq;
                a[q, q] += t * apq;
                a[p, q] = a[q, p] = 0.0;
                for (int k = 0; k < n; k++)
                {
                    if (k != p && k != q)
                    {
                        double akp = a[k, p];
                        double akq = a[k, q];
                        a[k, p] = a[p, k] = c * akp - s * akq;
                        a[k, q] = a[q, k] = s * akp + c * akq;
                    }
                    double vkp = v[k, p];
                    double vkq = v[k, q];
                    v[k, p] = c * vkp - s * vkq;
                    v[k, q] = s * vkp + c * vkq;
                }
            }

            eigenValues = new MsVector(n);
            MsVector[] vectors = new MsVector[n];
            for (int i = 0; i < n; i++)
            {
                eigenValues[i] = a[i, i];
                vectors[i] = new MsVector(n);
                for (int k = 0; k < n; k++)
                {
                    vectors[i][k] = v[k, i];
                }
            }
            return vectors;
        }
    }
}
