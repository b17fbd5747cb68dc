/*
 * Trains a Perceptron with 2 inputs, 3 hidden and 1 output neuron on XOR, then writes its neurons
 * as text and builds a second Perceptron from that text; the second must give the same outputs,
 * also under a culture that writes a comma as its decimal separator.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Lanrovia.Common.Analyze;
using Xunit;

namespace Lanrovia.Common.Tests.Analyze
{
    public class AnalyzePerceptronTests
    {
        [Fact]
        public void LearnsXorAndReadsBackFromItsTextWithTheSameOutputs()
        {
            double[][] inputs = { new[] { 0, 0.0 }, new[] { 0, 1.0 }, new[] { 1, 0.0 }, new[] { 1, 1.0 } };
            double[] xor = { 0, 1, 1, 0 };
            var p = new Perceptron(2, 3, 1);

            // Each epoch feeds the four samples through LearnOutputNeuron and calls UpdataWeights
            // once, after the fourth sample.
            for (int epoch = 0; epoch < 1000; epoch++)
            {
                for (int i = 0; i < 4; i++)
                {
                    p.SetInputData(inputs[i]);
                    p.LearnOutputNeuron(new[] { xor[i] });
                }
                p.UpdataWeights();
            }
            var text = new StringWriter();
            p.WriteNeuronDatas(text);
            var read = new Perceptron(new StringReader(text.ToString()));

            for (int i = 0; i < 4; i++)
            {
                p.SetInputData(inputs[i]);
                read.SetInputData(inputs[i]);
                double output = p.GetOutput().Single();
                // Precision 0 rounds both sides to whole numbers, so the output only has to land
                // on the right side of 0.5; 0.93, for example, passes for 1.
                Assert.Equal(xor[i], output, 0);
                Assert.Equal(output, read.GetOutput().Single(), 9);
            }
            // A target of two values for a network with one output gives double.MaxValue.
            Assert.Equal(double.MaxValue, p.LearnOutputNeuron(new double[2]));
        }

        [Fact]
        public void ReadsBackItsTextWhereTheCultureWritesACommaForThePoint()
        {
            var culture = CultureInfo.CurrentCulture;
            // CurrentCulture is changed for the running thread, so the finally block puts it back
            // for the tests that follow.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var p = new Perceptron(2, 3, 1);
                var text = new StringWriter();
                p.WriteNeuronDatas(text);
                var read = new Perceptron(new StringReader(text.ToString()));

                p.SetInputData(new[] { 0.3, 0.7 });
                read.SetInputData(new[] { 0.3, 0.7 });
                Assert.Equal(p.GetOutput().Single(), read.GetOutput().Single(), 9);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
