/*
 * Runs CtvSom end to end. Initialize takes a count (10 here, which equals the number of times
 * Learn returns true) and a layout, InitializeNeuron seeds the neuron vectors, Learn is called
 * until it returns false, and NodeArrange attaches each input to a neuron, whose PositionedData
 * then lists that input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Lanrovia.Common.Analyze;
using Xunit;

namespace Lanrovia.Common.Tests.Analyze
{
    public class AnalyzeSomTests
    {
        private static List<CtvSomData> Inputs(params double[][] points)
        {
            return points.Select(p => new CtvSomData { SomVector = new CtvSomVector(p.Length) { Values = p } }).ToList();
        }

        [Theory]
        [InlineData(CtvSom.NeuronLayoutStyle.SquareHex, 6, CtvSom.InitialNeuronType.Random, 36)]
        [InlineData(CtvSom.NeuronLayoutStyle.HexHex, 4, CtvSom.InitialNeuronType.Gradient, 37)]
        [InlineData(CtvSom.NeuronLayoutStyle.SquareHex, 5, CtvSom.InitialNeuronType.Random, 25)]
        public void TwoSeparatedGroupsEndOnFarApartNeurons(CtvSom.NeuronLayoutStyle layout, int gridSize,
            CtvSom.InitialNeuronType init, int neuronCount)
        {
            // Six inputs lie between (0.10, 0.2) and (0.15, 0.2) and six between (0.79, 0.8) and
            // (0.84, 0.8); for example i = 6 gives 0.9 − 0.06 = 0.84.
            var inputs = Inputs(Enumerable.Range(0, 12)
                .Select(i => i < 6 ? new[] { 0.1 + i * 0.01, 0.2 } : new[] { 0.9 - i * 0.01, 0.8 }).ToArray());
            var som = new CtvSom(gridSize, 2);

            som.Initialize(10, layout);
            som.InitializeNeuron(init);
            int epochs = 0;
            while (som.Learn(inputs))
            {
                epochs++;
            }
            som.NodeArrange(inputs, false);

            // A SquareHex grid of size n has n² neurons (6 gives 36, 5 gives 25), and a HexHex
            // grid of size 4 has 3·4·3 + 1 = 37. With 10 passed to Initialize, Learn returns true
            // ten times and Step ends at 10.
            Assert.Equal((neuronCount, 10, 10), (som.Neurons.Length, epochs, som.Step));
            PointF a = Centre(inputs.Take(6)), b = Centre(inputs.Skip(6));
            // Neighbouring neurons are one unit apart; the groups' centres lie more than two apart.
            Assert.True(Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2)) > 2);
            // Each input must be attached to a neuron at the least squared distance from it, be
            // listed in that neuron's PositionedData, and lie within √0.001 of it, so learning has
            // pulled neurons onto the data.
            foreach (var input in inputs)
            {
                Assert.Contains(input, input.ArrangedNeuron.PositionedData);
                double distSq = CtvSomVector.DistanceSq(input.SomVector, input.ArrangedNeuron.SomVector);
                Assert.Equal(som.Neurons.Min(n => CtvSomVector.DistanceSq(input.SomVector, n.SomVector)), distSq);
                Assert.True(distSq < 0.001);
            }
        }

        private static PointF Centre(IEnumerable<CtvSomData> data)
        {
            return new PointF(data.Average(d => d.ArrangedNeuron.Location.X), data.Average(d => d.ArrangedNeuron.Location.Y));
        }

        [Fact]
        public void GradientPeaksAtTheGridCentreAndFallsToZeroAtTheCorner()
        {
            var som = new CtvSom(5, 3);
            som.Initialize(1, CtvSom.NeuronLayoutStyle.SquareHex);

            som.InitializeNeuron(CtvSom.InitialNeuronType.Gradient);

            // On the 5×5 grid neuron 12 (row 2, column 2) is the centre, and every one of its
            // values is 1; neuron 0, a corner, has every value 0.
            Assert.All(som.Neurons[12].SomVector.Values, v => Assert.Equal(1, v, 5));
            Assert.All(som.Neurons[0].SomVector.Values, v => Assert.Equal(0, v, 5));
        }

        [Fact]
        public void NoneOverlapGivesEachNeuronAtMostOneInput()
        {
            var som = new CtvSom(4, 2);
            som.Initialize(1, CtvSom.NeuronLayoutStyle.SquareHex);
            som.InitializeNeuron(CtvSom.InitialNeuronType.Gradient);
            var inputs = Inputs(new[] { 0.5, 0.5 }, new[] { 0.5, 0.5 }, new[] { 0.1, 0.1 });

            // With false, the two equal inputs share their nearest neuron.
            som.NodeArrange(inputs, false);
            Assert.Same(inputs[0].ArrangedNeuron, inputs[1].ArrangedNeuron);
            Assert.Equal(2, inputs[0].ArrangedNeuron.PositionedData.Count);
            var nearest = inputs[0].ArrangedNeuron;

            // With true, every input gets its own neuron; one of the two duplicates keeps the
            // nearest neuron and the other goes elsewhere.
            som.NodeArrange(inputs, true);
            Assert.Equal(3, inputs.Select(d => d.ArrangedNeuron).Distinct().Count());
            Assert.Contains(nearest, inputs.Take(2).Select(d => d.ArrangedNeuron));
            Assert.All(som.Neurons, n => Assert.True(n.PositionedData.Count <= 1));
            Assert.All(inputs, d => Assert.Same(d, Assert.Single(d.ArrangedNeuron.PositionedData)));

            // Arranging again first clears all earlier placements, so only the one new input is
            // left on any neuron.
            som.NodeArrange(inputs.Take(1).ToList(), false);
            Assert.Equal(1, som.Neurons.Sum(n => n.PositionedData.Count));
        }
    }
}
