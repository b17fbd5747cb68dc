/*
 * The vector a self-organizing map compares and trains: each neuron and each input data item
 * holds one.
 */
using System;

namespace Lanrovia.Common.Analyze
{
    public class CtvSomVector : MsVector
    {
        /// <summary>
        /// One generator with a fixed seed, so the same sequence of initializations gives the same
        /// map on every run.
        /// </summary>
        private static Random rand = new Random(4096);

        public CtvSomVector(int dimension) : base(dimension)
        {
        }

        /// <summary>Squared Euclidean distance; it orders pairs the same way as the distance.</summary>
        public static double DistanceSq(CtvSomVector v1, CtvSomVector v2)
        {
            double sum = 0.0;
            for (int i = 0; i < v1.Count; i++)
            {
                double d = v1[i] - v2[i];
                sum += d * d;
            }
            return sum;
        }

        /// <summary>Sets every element to a uniform random value in [0, 1).</summary>
        public void Randamize()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i] = rand.NextDouble();
            }
        }

        /// <summary>Sets every element to the same value.</summary>
        public void SetVal(double val)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i] = val;
            }
        }

        /// <summary>
        /// Moves this vector toward input by the given fraction of the difference: rate 0 leaves it,
        /// rate 1 makes it equal to input.
        /// </summary>
        public void Learn(double rate, CtvSomVector input)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i] += rate * (input[i] - this[i]);
            }
        }
    }
}
