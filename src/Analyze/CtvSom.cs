/*
 * Trains a self-organizing map whose neurons sit on a hexagonal lattice, either a square block
 * with every other row shifted or a hexagon of hexagons, and then places data items on the trained
 * neurons. Initialize builds the neurons and their plane locations, fixes maxDist and gridCenter,
 * randomizes the vectors and resets step, so it must run before Learn or NodeArrange. Each Learn
 * call is one epoch: for every input it finds the nearest neuron in parallel over neuron segments,
 * then pulls all neurons within a shrinking radius toward that input. NodeArrange then assigns
 * inputs to neurons, optionally at most one input per neuron.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace Lanrovia.Common.Analyze
{
    public class CtvSom
    {
        /// <summary>
        /// Overwritten by the constructor; this value only stands until then.
        /// </summary>
        private int gridSize = 20;
        private int dimension = 2;
        public int GridSize
        {
            get { return gridSize; }
        }
        /// <summary>
        /// Number of Learn calls allowed: Learn returns false once step reaches it, and the
        /// neighborhood radius has shrunk to 1 at that step.
        /// </summary>
        private int totalIteration;
        public int TotalIteration
        {
            get { return totalIteration; }
            set { totalIteration = value; }
        }
        /// <summary>
        /// Plane distance scale set by Initialize; the neighborhood radius starts at a third of it
        /// and gradient initialization measures against half of it.
        /// </summary>
        private double maxDist;
        private CtvSomNeuron[] neurons;
        public CtvSomNeuron[] Neurons
        {
            get { return neurons; }
        }
        private int step;
        public int Step
        {
            get { return step; }
            set { step = value; }
        }
        
        public enum InitialNeuronType {Random,Gradient}
        public delegate double SomDistanceMethod(CtvSomVector v1, CtvSomVector v2);
        /// <summary>
        /// Results are only compared, in the nearest searches and in the sort, so any function that
        /// orders pairs by closeness can be swapped in.
        /// </summary>
        public SomDistanceMethod DistanceMethod = CtvSomVector.DistanceSq;

        /// <summary>
        /// Point that gradient initialization treats as the peak, set by Initialize for each
        /// layout.
        /// </summary>
        private PointF gridCenter = new PointF(0, 0);
        public CtvSom(int gridSize,int dim)
        {
           this.gridSize = gridSize;
           dimension = dim;
        }


        public enum NeuronLayoutStyle {SquareHex,HexHex}
        public void Initialize(int iteration,NeuronLayoutStyle layoutStyle)
        {
            totalIteration = iteration;

            if (layoutStyle == NeuronLayoutStyle.SquareHex)
            {
                neurons = new CtvSomNeuron[gridSize * gridSize];
                for (int y = 0; y < gridSize; y++)
                {
                    for (int x = 0; x < gridSize; x++)
                    {
                        var newNeuron = new CtvSomNeuron(dimension);
                        neurons[x + y * gridSize] = newNeuron;

                        // Odd rows shift half a cell right and rows are 1.732/2 apart, so each
                        // neuron is one unit from its six neighbors; for x=2, y=1 the location is
                        // (2.5, 0.866).
                        newNeuron.Location = new PointF(x + (y %2) * 0.5f, y * 1.732f / 2);
                        //  左上が（０、０）
                    }
                }
                var pa = neurons[0].Location;
                var pb = neurons[neurons.Length - 1].Location;
                // Diagonal from the first to the last neuron; for gridSize 20 it runs from (0,0)
                // to (19.5, 16.454), about 25.5.
                maxDist = Math.Sqrt((pa.X - pb.X) * (pa.X - pb.X) + (pa.Y - pb.Y) * (pa.Y - pb.Y));

                //	gradientInitialization for dimension 2 
                gridCenter = new PointF((pb.X - pa.X) / 2, (pb.Y - pa.Y) / 2);
            }
            else if (layoutStyle == NeuronLayoutStyle.HexHex)
            {
                int matsize = gridSize;
                // Counts the cells of a hexagon with gridSize cells per side: the upper rows grow
                // from gridSize to 2*gridSize-1 cells, and the gridSize-1 lower rows shrink back
                // by one each. For gridSize 3 the first sum gives 3+4+5 = 12 and the second adds
                // 4+3 = 7, for 19 neurons.
                int sumMatsize = matsize * (2 * gridSize + matsize - 1) / 2;
                {
                    matsize--;
                    sumMatsize += matsize * (2 * (gridSize * 2 - 2) - (matsize - 1)) / 2;
                }
                neurons = new CtvSomNeuron[sumMatsize];
                int count = 0;
                // Rows grow by one cell up to the middle row y = gridSize-1 and shrink after it;
                // each row starts half a cell further right for every row it lies from the middle,
                // so the rows form a hexagon.
                for (int y = 0; y < gridSize * 2 - 1; y++)
                {
                    if (y < gridSize)
                    {
                        for (int x = 0; x < gridSize + y; x++)
                        {
                            var newNeuron = new CtvSomNeuron(dimension);
                            neurons[count] = newNeuron;
                            newNeuron.Location =
                                new PointF(x + (gridSize - y - 1) * 0.5f, y * 1.732f / 2);
                            count++;
                        }
                    }
                    else
                    {
                        for (int x = 0; x < gridSize * 2 - 2 - (y - gridSize); x++)
                        {
                            var newNeuron = new CtvSomNeuron(dimension);
                            neurons[count] = newNeuron;
                            newNeuron.Location =
                                new PointF(x + (y - gridSize + 1) * 0.5f, y * 1.732f / 2);
                            count++;
                        }
                    }
                }
                // A fixed scale of twice the side length, not a measured distance between two
                // neurons.
                maxDist = gridSize * 2;

                //	gradientInitialization for dimension 2 
                gridCenter = new PointF(gridSize - 1, (gridSize - 1) * 1.732f / 2);
            }

            // Vectors always start random here; call InitializeNeuron with Gradient afterwards to
            // replace them.
            InitializeNeuron(InitialNeuronType.Random);
            step = 0;
            // Learn splits the neurons into this many segments and searches each one in its own
            // thread-pool task.
            splitCount = 8;

        }

        public void InitializeNeuron(InitialNeuronType nT)
        {
            foreach (var neu in neurons)
            {
                switch (nT)
                {
                    case InitialNeuronType.Random: neu.SomVector.Randamize(); break;
                    case InitialNeuronType.Gradient:

                        var loc = neu.Location;
                        double max = maxDist/2.0;
                        var offset = new PointF(loc.X - gridCenter.X, loc.Y - gridCenter.Y);
                        double dist = Math.Sqrt(offset.X * offset.X + offset.Y * offset.Y);
                        // Distance is scaled by half of maxDist and flipped, so the value is 1 at
                        // gridCenter, 0 at maxDist/2 away and negative beyond; with maxDist 20, a
                        // neuron 5 units from the center gets 1 - 5/10 = 0.5, which is passed to
                        // SetVal.
                        dist /= max;
                        dist = 1-dist;

                        neu.SomVector.SetVal(dist);

                        break;
                }
            }
        }

        protected virtual double neighborhoodFunc(CtvSomNeuron w1, CtvSomNeuron w2, int t)
        {

            // The rate falls with the step: 0.8/sqrt(2) ≈ 0.566 at t=1 and 0.8/sqrt(100) = 0.08 at
            // t=99.
            double learnRatio0 = (0.8 / Math.Sqrt(t + 1));
            double dist = Math.Sqrt(
                Math.Pow(w1.Location.X - w2.Location.X, 2) +
                Math.Pow(w1.Location.Y - w2.Location.Y, 2));

            double r0 = maxDist / 3;
            // The radius shrinks linearly from maxDist/3 at t=0 to 1 at t=totalIteration; with
            // maxDist 30 and t halfway it is 10 - 9*0.5 = 5.5.
            double r = r0 - ((r0 - 1) * t / totalIteration);

            // The neighborhood is step-shaped: every neuron within the radius, the winner
            // included, gets the full rate and all others get none.
            if (dist <= r)
            {
                return learnRatio0;
            }
            return 0.0;

        }

        /// <summary>
        /// Sets each input's ArrangedNeuron and fills the neurons' PositionedData lists; with
        /// noneOverlap the inputs claim neurons in order of how well they fit, so each neuron takes
        /// at most one input.
        /// </summary>
        public virtual void NodeArrange(List<CtvSomData> inputs,bool noneOverlap)
        {
            List<CtvSomNeuron> useNeuron = new List<CtvSomNeuron>();
            useNeuron.AddRange(neurons);
            // Every neuron starts the pass empty, so no item from an earlier call is left.
            foreach (var neuron in neurons)
            {
                neuron.PositionedData.Clear();
            }

            foreach (var input in inputs)
            {
                // Strict less-than keeps the first of several equally near neurons.
                CtvSomNeuron minNeuron = neurons[0];
                double minDistSq = double.MaxValue;
                {
                    foreach (var va in useNeuron)
                    {
                        double dist = DistanceMethod(input.SomVector, va.SomVector);

                        if (dist < minDistSq)
                        {
                            minDistSq = dist;
                            minNeuron = va;
                        }
                    }
                }
                input.ArrangedNeuron = minNeuron;
            }
            if (noneOverlap)
            {
                var sortedInputs = new List<CtvSomData>();
                sortedInputs.AddRange(inputs);

                // Inputs nearest to their first-pass winner come first, so the best fits keep
                // their winner and worse ones move on to the nearest free neuron.
                sortedInputs.Sort((s1,s2)=>
                {
                    double dist1 = DistanceMethod(s1.SomVector,s1.ArrangedNeuron.SomVector);
                    double dist2 = DistanceMethod(s2.SomVector,s2.ArrangedNeuron.SomVector);
                    return Math.Sign(dist1 - dist2);
                });

                foreach (var input in sortedInputs)
                {
                    CtvSomNeuron minNeuron = neurons[0];
                    
                    double minDistSq = double.MaxValue;
                    {

                        foreach (var va in useNeuron)
                        {
                             double dist = DistanceMethod(input.SomVector,va.SomVector);


                            if (dist < minDistSq)
                            {
                                minDistSq = dist;
                                minNeuron = va;
                            }
                        }
                    }
                    input.ArrangedNeuron = minNeuron;
                    minNeuron.PositionedData.Add(input);
                    // Removing the claimed neuron keeps later inputs off it; once every neuron is
                    // taken the search finds nothing and the input falls back to neurons[0].
                    useNeuron.Remove(minNeuron);
                }
            }
            else
            {
                foreach (var input in inputs)
                {
                    input.ArrangedNeuron.PositionedData.Add(input);
                }
            }

        }
        /// <summary>
        /// Shared between Learn and its thread-pool tasks; each task writes only the slots at its
        /// own index.
        /// </summary>
        private int splitCount = 2;
        private double[] minDists;
        private CtvSomNeuron[] minNeuron;
        private List<CtvSomNeuron>[] neuronSegment;
        class ComputeNearestNeuronData
        {
            public int Index;
            public CtvSomData Input;
            public ComputeNearestNeuronData(int index,CtvSomData input)
            {
                Index = index;
                Input = input;
            }
        }
        /// <summary>
        /// Runs one epoch over all inputs; once step equals totalIteration it returns false without
        /// learning.
        /// </summary>
        public bool Learn(List<CtvSomData> inputs)
        {
            if (step == totalIteration) { return false; }
            // Incremented before use, so neighborhoodFunc sees t running from 1 to totalIteration.
            step++;

            minDists = new double[splitCount];
            minNeuron = new CtvSomNeuron[splitCount];
            neuronSegment = new List<CtvSomNeuron>[splitCount];
            for (int i = 0; i < splitCount; i++)
            {
                minDists[i] = double.MaxValue;
                minNeuron[i] = null;
                neuronSegment[i] = new List<CtvSomNeuron>();
            }
            // Segment size is rounded up so that every neuron fits; 400 neurons in 8 segments
            // gives 50 each.
            int segSize = neurons.Length / splitCount;
            if (neurons.Length % splitCount != 0)
            {
                segSize++;
            }
            for (int i = 0; i < neurons.Length; i++)
            {
                neuronSegment[i / segSize].Add(neurons[i]);
            }
            foreach (var input in inputs)
            {
                for (int i = 0; i < splitCount; i++)
                {
                    // Reset for every input, because a null slot is how the wait loop below
                    // recognizes a task that has not finished.
                    minDists[i] = double.MaxValue;
                    minNeuron[i] = null;

                }

                for (int i = 0; i < splitCount; i++)
                {
                    if (neuronSegment[i].Count > 0)
                    {
                        ThreadPool.QueueUserWorkItem(computeNearestNeuron,
                            new ComputeNearestNeuronData(i, input));
                    }
                }
                // Spins until every task has stored its neuron; computeNearestNeuron stores the
                // neuron last, after its distance. An empty segment gets no task and keeps
                // double.MaxValue, so it never wins.
                while (true)
                {
                    bool isEnd = false;
                    for (int i = 0; i < splitCount; i++)
                    {
                        isEnd |= minNeuron[i] == null && neuronSegment[i].Count > 0;
                    }
                    if (!isEnd) { break; }
                }

                var minInputNeuron = minNeuron[0];
                double minDistSq = double.MaxValue;
                // The overall winner is the segment result with the smallest distance; on a tie
                // the lower segment wins.
                for (int i = 0; i < splitCount; i++)
                {
                    double tmpDist = minDists[i];
                    if (tmpDist < minDistSq)
                    {
                        minDistSq = tmpDist;
                        minInputNeuron = minNeuron[i];
                    }
                }
                input.ArrangedNeuron = minInputNeuron;

                // Every neuron is moved toward the input with the rate from neighborhoodFunc;
                // neurons outside the radius get 0.
                foreach (var neuron in neurons)
                {
                    double val = neighborhoodFunc(neuron, minInputNeuron, step);
                    neuron.SomVector.Learn(val, input.SomVector);
                }
            }
            return true;
        }
        /// <summary>
        /// Thread-pool task that searches one segment linearly for the nearest neuron and stores
        /// the distance and the neuron in that segment's slots.
        /// </summary>
        void computeNearestNeuron(object obj)
        {
            var data = (ComputeNearestNeuronData)obj;

            var minInputNeuron = neuronSegment[data.Index][0];
            double minDistSq = double.MaxValue;
            {
                foreach (var va in neuronSegment[data.Index])
                {
                    double dist = DistanceMethod(data.Input.SomVector, va.SomVector);

                    if (dist < minDistSq)
                    {
                        minDistSq = dist;
                        minInputNeuron = va;
                    }
                }
            }
            minDists[data.Index] = minDistSq;
            minNeuron[data.Index] = minInputNeuron;
        }
    }
}
