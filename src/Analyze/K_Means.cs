/*
 * K-means clustering over items that expose their coordinates element by element. Initialize
 * copies the items, gives each one a random cluster id from a fixed seed, and creates one zero
 * center per cluster with the first item's dimension. Each Step first moves every center to the
 * mean of the items carrying its id, summing how far the centers moved. It then reassigns every
 * item to its nearest center. Callers repeat Step until the returned movement is small. Item ids
 * and center ElementIDs share the range 0 to ClusterCount - 1.
 */
using System;
using System.Collections.Generic;

namespace Lanrovia.Common.Analyze
{
    /// <summary>
    /// A cluster center: its id is the cluster index and its vector is the current mean of that
    /// cluster.
    /// </summary>
    public class KMeansElemnet : IKMeansElemnet
    {
        private MsVector vector;
        private int elementID;

        public MsVector Vector
        {
            get
            {
                return vector;
            }
            set
            {
                vector = value;
            }
        }
        public KMeansElemnet(int id, int dimension)
        {
            elementID = id;
            vector = new MsVector(dimension);
        }

        public double GetElement(int index)
        {
            return vector[index];
        }
        public int ElementCount
        {
            get
            {
                return vector.Count;
            }
        }

        public int ElementID
        {
            get
            {
                return elementID;
            }
            set
            {
                elementID = value;
            }
        }

        /// <summary>
        /// Builds a fresh vector holding the mean of the members and returns how far the center
        /// moved, measured by MsVector.GetDistance against the old vector. For example, members
        /// (0,0) and (2,4) give (1,2).
        /// </summary>
        public double UpdateCenter(List<IKMeansElemnet> elementList)
        {
            MsVector lastVector = vector;

            vector = new MsVector(lastVector.Count);

            for (int i = 0; i < vector.Count; i++)
            {
                foreach (IKMeansElemnet e in elementList)
                {
                    vector[i] += e.GetElement(i);
                }
                // With no members the division is skipped, so an empty cluster's center becomes
                // the zero vector.
                if (elementList.Count > 0) vector[i] /= elementList.Count;
            }

            return vector.GetDistance(lastVector);
        }
    }

    public class K_Means//K平均法
    {
        private List<IKMeansElemnet> elementList = new List<IKMeansElemnet>();
        private List<KMeansElemnet> centerElements = new List<KMeansElemnet>();
        public List<KMeansElemnet> CenterElements
        {
            get
            {
                return centerElements;
            }
        }

        public int ClusterCount
        {
            get;
            private set;
        }

        public void Initialize(IEnumerable<IKMeansElemnet> elements, int clusterCount)
        {
            elementList.Clear();
            elementList.AddRange(elements);
            ClusterCount = clusterCount;

            // The fixed seed gives the same first assignment every run for the same input order.
            Random rand = new Random(1024);
            foreach (IKMeansElemnet e in elementList)
            {
                e.ElementID = rand.Next(ClusterCount);
            }

            centerElements.Clear();
            // The dimension of the centers is taken from the first item, so all items are expected
            // to share it.
            if (elementList.Count > 0)
            {
                for (int index = 0; index < clusterCount; index++)
                {
                    centerElements.Add(new KMeansElemnet(index, elementList[0].ElementCount));
                }
            }
        }

        public double Step()
        {
            //1
            double err = 0;
            // One list is reused for every cluster and cleared before each cluster is gathered.
            List<IKMeansElemnet> clusterList = new List<IKMeansElemnet>();
            for (int i = 0; i < ClusterCount; i++)
            {
                clusterList.Clear();
                foreach (IKMeansElemnet e in elementList)
                {
                    if (e.ElementID == i)
                    {
                        clusterList.Add(e);
                    }
                }
                err += centerElements[i].UpdateCenter(clusterList);
            }
            //2
            foreach (IKMeansElemnet e in elementList)
            {
                double min = double.MaxValue;
                foreach (KMeansElemnet c in centerElements)
                {
                    double d = GetDistance(e, c);
                    // Only a strictly smaller distance wins, so ties keep the center that comes
                    // first.
                    if (d < min)
                    {
                        e.ElementID = c.ElementID;
                        min = d;
                    }
                }
            }

            return err;
        }

        public static double GetDistance(IKMeansElemnet e1, IKMeansElemnet e2)
        {
            double d = 0;

            // Items of different dimension count as infinitely far apart, so such a center is
            // never preferred over one that matches.
            if (e1.ElementCount != e2.ElementCount) return double.MaxValue;

            for (int i = 0; i < e1.ElementCount; i++)
            {
                d += (e1.GetElement(i) - e2.GetElement(i)) * (e1.GetElement(i) - e2.GetElement(i));
            }

            return System.Math.Sqrt(d);
        }
    }
}
