using System.Collections.Generic;
using System.Drawing;

namespace Lanrovia.Common.Analyze
{
    /// <summary>A map node: its place on the plane, its vector and the data NodeArrange puts on it.</summary>
    public class CtvSomNeuron
    {
        public PointF Location;
        public CtvSomVector SomVector;
        public List<CtvSomData> PositionedData = new List<CtvSomData>();

        public CtvSomNeuron(int dimension)
        {
            SomVector = new CtvSomVector(dimension);
        }
    }

    /// <summary>An input item of the map and the neuron that Learn or NodeArrange last gave it.</summary>
    public class CtvSomData
    {
        public CtvSomVector SomVector;
        public CtvSomNeuron ArrangedNeuron;
    }
}
