/*
 * Holds a vector of doubles and provides element access, Euclidean distance, mean, variance,
 * z-score normalization, covariance and element-wise arithmetic with vectors or scalars. Every
 * operation reads and writes the single _elements array, which the parameterless constructor
 * leaves empty. GetDistance and the binary vector operators compare lengths first and return 0.0
 * or null when they differ.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Lanrovia.Common.Analyze
{
    /// <summary>ベクトルを扱うクラス</summary>
    public class MsVector
    {
        /// <summary>格納する値</summary>
        protected double[] _elements;
        public double[] Values
        {
            get { return _elements; }
            // The setter stores the given array itself, so changes made through either reference
            // are visible through both.
            set { _elements = value; }
        }

        /// <summary>初期化</summary>
        public MsVector()
        {
            _elements = new double[0];
        }
        /// <summary>初期化</summary>
        /// <param name="data">入れるデータ配列</param>
        public MsVector(params double[] data)
        {
            // Copies the values, so later changes to the caller's array do not reach this vector.
            _elements = new double[data.Length];
            for( int i = 0; i < data.Length; ++i )
            {
                _elements[i] = data[i];
            }
        }
        /// <summary>初期化</summary>
        /// <param name="nElementCount">要素数</param>
        public MsVector(int nElementCount)
        {
            _elements = new double[nElementCount];
        }
        
        /// <summary>要素数</summary>
        public int Count { get { return _elements.Length; } }
        /// <summary>要素へのアクセサ</summary>
        /// <param name="nIndex">アクセスしたい要素番号</param>
        /// <returns>アクセスしたい要素番号の値</returns>
        public double this[int nIndex]
        {
            get { return _elements[nIndex]; }
            set { _elements[nIndex] = value; }
        }

        /// <summary>全く同じ内容の別のベクトルを作る</summary>
        public virtual object Clone()
        {
            MsVector clone = (MsVector)MemberwiseClone();
            clone._elements = (double[])_elements.Clone();
            return clone;
        }
        /// <summary>原点から伸びるこのベクトルの大きさを求める</summary>
        public double GetDistance()
        {
            // Distance to a zero vector of the same length, which is the Euclidean length: (3,4)
            // gives 5.
            return GetDistance(new MsVector(Count));
        }
        /// <summary>与えられたベクトル間の距離を求める</summary>
        public double GetDistance(MsVector dat)
        {
            // Mismatched lengths give 0.0, the same result as two equal vectors.
            if(Count != dat.Count) return 0.0;
            double sum = 0.0;
            for(int i = 0; i < dat.Count; ++i)
            {
                sum += Math.Pow(_elements[i] - dat[i], 2);
            }
            return Math.Sqrt(sum);
        }

        /// <summary>各要素の平均値</summary>
        public double Average
        {
            get
            {
                double dRes = 0.0;
                for( int i = 0; i < Count; ++i )
                {
                    dRes += this[i];
                }
                // An empty vector divides 0 by 0 and gives NaN.
                return dRes / Count;
            }
        }
        /// <summary>各要素の分散</summary>
        public double Variance
        {
            get
            {
                double dAve = Average;
                double dRes = 0.0;
                foreach( double d in _elements )
                {
                    dRes += Math.Pow(d - dAve, 2);
                }
                // Population variance, dividing by Count: (1,3) has mean 2 and variance (1+1)/2 =
                // 1.
                return dRes / Count;
            }
        }
        /// <summary>正規化する</summary>
        public bool Normalize()
        {
            double dAve = Average;
            double dVaris = Math.Sqrt(Variance);
            // Equal elements have no deviation to divide by: the vector stays as it is.
            if (dVaris == 0) return false;
            for( int i = 0; i < Count; ++i )
            {
                // Subtracts the mean and divides by the standard deviation, so (1,3) becomes
                // (-1,1).
                this[i] = (this[i] - dAve) / dVaris;
            }
            return true;
        }
        /// <summary>
        /// Lets foreach run over a vector directly, yielding the elements in index order.
        /// </summary>
        public IEnumerator<double> GetEnumerator()
        {
            for (int i = 0; i < _elements.Length; i++)
            {
                yield return _elements[i];
            }
        }


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("(");
            for( int i = 0; i < Count; ++i )
            {
                // Uses the current culture's fixed-point format, so (1.5,2) prints as (1.50,2.00)
                // where that culture uses two decimals.
                sb.Append(this[i].ToString("F"));
                sb.Append(',');
            }
            // Drops the comma left after the last element.
            if (Count > 0) sb = sb.Remove(sb.Length - 1, 1);
            sb.Append(")");
            return sb.ToString();
        }

        public static MsVector operator +(MsVector dat1, MsVector dat2)
        {
            // Returns null rather than throwing on a length mismatch, so callers have to check the
            // result.
            if( dat1.Count != dat2.Count ) return null;
            MsVector res = (MsVector)dat1.Clone();
            for( int i = 0; i < dat1.Count; ++i )
            {
                res[i] = dat1[i] + dat2[i];
            }
            return res;
        }
        public static MsVector operator +(MsVector dat1, double dDat)
        {
            MsVector res = (MsVector)dat1.Clone();
            for( int i = 0; i < dat1.Count; ++i )
            {
                res[i] = dat1[i] + dDat;
            }
            return res;
        }
        public static MsVector operator -(MsVector dat1, MsVector dat2)
        {
            if( dat1.Count != dat2.Count ) return null;
            MsVector res = (MsVector)dat1.Clone();
            for( int i = 0; i < dat1.Count; ++i )
            {
                res[i] = dat1[i] - dat2[i];
            }
            return res;
        }
        public static MsVector operator -(MsVector dat1, double dDat)
        {
            MsVector res = (MsVector)dat1.Clone();
            for( int i = 0; i < dat1.Count; ++i )
            {
                res[i] = dat1[i] - dDat;
            }
            return res;
        }
        /// <summary>
        /// Dot product, with 0.0 on a length mismatch: (1,2)·(3,4) = 11.
        /// </summary>
        public static double operator *(MsVector dat1, MsVector dat2)
        {
            if( dat1.Count != dat2.Count ) return 0.0;
            double dRes = 0.0;
            for( int i = 0; i < dat1.Count; ++i )
            {
                dRes += dat1[i] * dat2[i];
            }
            return dRes;
        }
        public static MsVector operator *(MsVector dat1, double dDat)
        {
            MsVector res = (MsVector)dat1.Clone();
            for( int i = 0; i < dat1.Count; ++i )
            {
                res[i] = dat1[i] * dDat;
            }
            return res;
        }
        public static MsVector operator /(MsVector dat1, double dDat)
        {
            MsVector res = (MsVector)dat1.Clone();
            for( int i = 0; i < dat1.Count; ++i )
            {
                res[i] = dat1[i] / dDat;
            }
            return res;
        }

        /// <summary>共分散</summary>
        /// <param name="dat1">データ１</param>
        /// <param name="dat2">データ２</param>
        public static double GetCovariance(MsVector dat1, MsVector dat2)
        {
            // A length mismatch gives 0.0, which reads the same as no covariance.
            if( dat1.Count != dat2.Count ) return 0.0;
            int nCount=dat1.Count;
            //平均
            double dAve1 = dat1.Average;
            // Centers each vector on its own mean, multiplies element-wise and averages, giving
            // the population covariance: (1,3) and (2,6) center to (-1,1) and (-2,2), the products
            // are 2 and 2, and the covariance is 2.
            MsVector vtor1 = new MsVector(nCount);
            for( int i = 0; i < nCount; ++i )
            {
                vtor1[i] = dat1[i] - dAve1;
            }
            //平均
            double dAve2 = dat2.Average;
            MsVector vtor2 = new MsVector(nCount);
            for( int i = 0; i < nCount; ++i )
            {
                vtor2[i] = dat2[i] - dAve2;
            }

            for( int i = 0; i < nCount; ++i )
            {
                vtor1[i] = vtor1[i] * vtor2[i];
            }
            return vtor1.Average;
        }
    }
}
