/*
 * A dense matrix of doubles held in a fixed-size 2-D array, with element-wise and scalar
 * arithmetic, matrix-matrix and matrix-vector products, row and column fill helpers, and a search
 * for the largest off-diagonal magnitude. Binary operators check shapes first and return null on a
 * mismatch instead of throwing, so callers must test the result. The additive and scalar operators
 * build their result through the virtual Clone, then overwrite every element.
 */
using System;

namespace Lanrovia.Common.Analyze
{
    public class MsMatrix
    {
        /// <summary>
        /// Rows and Cols read directly from this array's dimensions, so the shape is fixed when the
        /// matrix is constructed and nothing here resizes it.
        /// </summary>
        protected double[,] _elements;
        public int Rows { get { return _elements.GetLength(0); } }
        public int Cols { get { return _elements.GetLength(1); } }

        public MsMatrix()
        {
            // A 0x0 array rather than null, so Rows and Cols report 0 on a default-constructed
            // matrix.
            _elements = new double[0, 0];
        }
        public MsMatrix(int nRowCount, int nColCount)
        {
            _elements = new double[nRowCount, nColCount];
        }
        public double this[int nRow, int nCol]
        {
            get { return _elements[nRow, nCol]; }
            set { _elements[nRow, nCol] = value; }
        }

        /// <summary>
        /// Copies element by element into a new matrix of the same shape; the operators use it only
        /// to get a correctly shaped result buffer.
        /// </summary>
        public virtual MsMatrix Clone()
        {
            MsMatrix matrix = new MsMatrix(Rows, Cols);
            for (int r = 0; r < Rows; r++)
            {
                for (int c = 0; c < Cols; c++)
                {
                    matrix[r, c] = this[r, c];
                }
            }

            return matrix;
        }

        public void SetRow(int nRow, params double[] dElements)
        {
            // Writes at most min(values, Cols) entries starting at column 0; extra values are
            // ignored and later columns keep their old contents. With 3 columns, 5 values write 3
            // entries, and 2 values leave column 2 untouched.
            for (int nCol = 0, nEnd = Math.Min(dElements.Length, Cols); nCol < nEnd; ++nCol)
            { this[nRow, nCol] = dElements[nCol]; }
        }
        public void SetRow(int nRow, MsVector dElements)
        {
            for (int nCol = 0, nEnd = Math.Min(dElements.Count, Cols); nCol < nEnd; ++nCol)
            { this[nRow, nCol] = dElements[nCol]; }
        }
        public void SetCol(int nCol, params double[] dElements)
        {
            // Same clamping as SetRow, against Rows: surplus values are dropped and rows past the
            // input keep their values.
            for (int nRow = 0, nEnd = Math.Min(dElements.Length, Rows); nRow < nEnd; ++nRow)
            { this[nRow, nCol] = dElements[nRow]; }
        }
        public void SetCol(int nCol, MsVector dElements)
        {
            for (int nRow = 0, nEnd = Math.Min(dElements.Count, Rows); nRow < nEnd; ++nRow)
            { this[nRow, nCol] = dElements[nRow]; }
        }

        //非対角要素の絶対値で一番大きいやつ
        public double GetMaxElement(out int nRow, out int nCol)
        {
            // Starting from 0 at (0,0) means a matrix with every off-diagonal entry zero, or a 1x1
            // or empty matrix, returns 0 with indices (0,0). Strict > keeps the first maximum
            // found in row-major order when entries tie.
            nRow = 0;
            nCol = 0;
            double dMax = 0;

            for (int r = 0; r < Rows; ++r)
            {
                for (int c = 0; c < Cols; ++c)
                {
                    if (r != c)//対角要素は除く
                    {
                        if (Math.Abs(this[r, c]) > dMax)
                        {
                            dMax = Math.Abs(this[r, c]);
                            nRow = r;
                            nCol = c;
                        }
                    }
                }
            }
            return dMax;
        }

        #region operator
        public static MsMatrix operator +(MsMatrix dat1, MsMatrix dat2)
        {
            // A shape mismatch yields null, not an exception; subtraction and both products follow
            // the same pattern.
            if (dat1.Rows != dat2.Rows) return null;
            if (dat1.Cols != dat2.Cols) return null;

            // Clone only supplies a result of matching shape; every element is reassigned below.
            MsMatrix result = dat1.Clone();

            for (int row = 0; row < result.Rows; row++)
            {
                for (int col = 0; col < result.Cols; col++)
                {
                    result[row, col] = dat1[row, col] + dat2[row, col];
                }
            }

            return result;
        }
        public static MsMatrix operator +(MsMatrix dat1, double dDat)
        {
            MsMatrix result = dat1.Clone();

            for (int row = 0; row < result.Rows; row++)
            {
                for (int col = 0; col < result.Cols; col++)
                {
                    result[row, col] = dat1[row, col] + dDat;
                }
            }

            return result;
        }
        public static MsMatrix operator -(MsMatrix dat1, MsMatrix dat2)
        {
            if (dat1.Rows != dat2.Rows) return null;
            if (dat1.Cols != dat2.Cols) return null;

            MsMatrix result = dat1.Clone();

            for (int row = 0; row < result.Rows; row++)
            {
                for (int col = 0; col < result.Cols; col++)
                {
                    result[row, col] = dat1[row, col] - dat2[row, col];
                }
            }

            return result;
        }
        public static MsMatrix operator -(MsMatrix dat1, double dDat)
        {
            MsMatrix result = dat1.Clone();

            for (int row = 0; row < result.Rows; row++)
            {
                for (int col = 0; col < result.Cols; col++)
                {
                    result[row, col] = dat1[row, col] - dDat;
                }
            }

            return result;
        }

        public static MsMatrix operator *(MsMatrix dat1, MsMatrix dat2)
        {
            // Inner dimensions must agree. The result is dat1.Rows x dat2.Cols, and the +=
            // accumulation relies on a new double array starting at zero. A 2x3 times a 3x4 gives
            // a 2x4 where each entry sums three products.
            if (dat1.Cols != dat2.Rows) return null;

            MsMatrix result = new MsMatrix(dat1.Rows, dat2.Cols);

            for (int resultRow = 0; resultRow < result.Rows; resultRow++)
            {
                for (int resultCol = 0; resultCol < result.Cols; resultCol++)
                {
                    for (int i = 0; i < dat1.Cols; i++)
                    {
                        result[resultRow, resultCol] += dat1[resultRow, i] * dat2[i, resultCol];
                    }
                }
            }

            return result;
        }
        public static MsVector operator *(MsMatrix dat1, MsVector dat2)
        {
            // The vector length must equal Cols, and the output has one entry per row.
            if (dat1.Cols != dat2.Count) return null;

            MsVector result = new MsVector(dat1.Rows);

            for (int i = 0; i < dat1.Rows; i++)
            {
                result[i] = 0;
                for (int j = 0; j < dat1.Cols; j++)
                {
                    result[i] += dat1[i, j] * dat2[j];
                }
            }

            return result;
        }

        public static MsMatrix operator *(MsMatrix dat1, double dDat)
        {
            MsMatrix result = dat1.Clone();

            for (int row = 0; row < result.Rows; row++)
            {
                for (int col = 0; col < result.Cols; col++)
                {
                    result[row, col] = dat1[row, col] * dDat;
                }
            }

            return result;
        }
        public static MsMatrix operator /(MsMatrix dat1, double dDat)
        {
            MsMatrix result = dat1.Clone();

            for (int row = 0; row < result.Rows; row++)
            {
                for (int col = 0; col < result.Cols; col++)
                {
                    // Division by zero follows double arithmetic and gives infinity or NaN entries
                    // instead of throwing.
                    result[row, col] = dat1[row, col] / dDat;
                }
            }

            return result;
        }
        #endregion

    }
}
