/*
 * Runs principal component analysis: it builds the correlation matrix of the data vectors,
 * diagonalizes it with the Jacobi method and returns eigenvalue–vector pairs, largest eigenvalue
 * first.
 */
using System;
using System.Collections.Generic;

namespace Lanrovia.Common.Analyze
{
    public class EidenValueVectorPair
    {
        public double Value;
        public MsVector Vector;
        public EidenValueVectorPair() { }
        public EidenValueVectorPair(double val, MsVector vtor)
        {
            Value = val;
            Vector = vtor;
        }
        public override string ToString()
        {
            return string.Format("{0} : {1}", Value, Vector);
        }
    }
    public class PCA
    {
        public static List<EidenValueVectorPair> GetEidenValueAndVector(List<MsVector> dataList)
        {
            return GetEidenValueAndVector(dataList, null);
        }
        public static List<EidenValueVectorPair> GetEidenValueAndVector(List<MsVector> dataList, ComputeEventHandler eh)
        {
            MsVector vals;
            // vals[i] and tvec[i] belong together; the handler is passed through unchanged.
            var tvec = MsSquareMatrix.GetEigenVectorsByJacobi(
                MsSquareMatrix.CalcurateCorrelationMatrix(dataList), 2000, 1000000, 0.001,
                out vals, eh);
            List<EidenValueVectorPair> evps = new List<EidenValueVectorPair>();
            for( int i = 0; i < vals.Count; i++ )
            {
                evps.Add(new EidenValueVectorPair(vals[i], tvec[i]));
            }
            // Comparing p2 to p1 sorts in descending order; Math.Sign keeps the comparer's result
            // at -1, 0 or 1.
            evps.Sort((p1, p2) => { return Math.Sign(p2.Value - p1.Value); });
            return evps;
        }
    }
}
