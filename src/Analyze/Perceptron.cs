/*
 * Builds a three-layer network of sigmoid neurons trained by backpropagation, with its weights
 * saved and loaded as comma-separated text. SetInputData fills the input layer, and GetOutput runs
 * the forward pass with the inner neurons on the thread pool. LearnOutputNeuron computes the error
 * terms, applies the output neurons' weight changes at once and leaves the inner neurons' changes
 * accumulated. Calling UpdataWeights afterwards applies those changes, so several samples can be
 * summed before one update. Workers report completion through each object's AutoResetEvent, which
 * Wait blocks on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Lanrovia.Common.Analyze
{
    public class Perceptron
    {
        public bool IsUseGaussianNoise = false;
        public double GaussianNoiseStdev = 0.001;
        public List<InputNeuron> InputLayer = new List<InputNeuron>();
        public List<Neuron> InnerLayer = new List<Neuron>();
        public List<Neuron> OutputLayer = new List<Neuron>();

        public Perceptron(int inputCount, int innerCount, int outputCount)
        {
            Initialize(inputCount, innerCount, outputCount);
        }

        /// <summary>
        /// Connects every inner neuron to every input neuron and every output neuron to every inner
        /// neuron, then randomizes the thresholds and weights of both computing layers; input
        /// neurons have no inputs.
        /// </summary>
        public void Initialize(int inputCount, int innerCount, int outputCount)
        {
            InputLayer.Clear();
            for (int i = 0; i < inputCount; i++)
            {
                InputNeuron n = new InputNeuron();
                InputLayer.Add(n);
            }

            InnerLayer.Clear();
            for (int i = 0; i < innerCount; i++)
            {
                Neuron n = new Neuron();
                InnerLayer.Add(n);
            }

            OutputLayer.Clear();
            for (int i = 0; i < outputCount; i++)
            {
                Neuron n = new Neuron();
                OutputLayer.Add(n);
            }

            foreach (var n in InnerLayer)
            {
                foreach (var inputN in InputLayer)
                {
                    n.AddInput(inputN);
                }
            }

            foreach (var n in OutputLayer)
            {
                foreach (var innerN in InnerLayer)
                {
                    n.AddInput(innerN);
                }
            }

            foreach (var n in InnerLayer)
            {
                n.InitializeWeightsAtRandom();
            }
            foreach (var n in OutputLayer)
            {
                n.InitializeWeightsAtRandom();
            }
        }
        public void SetInputData(double[] data)
        {
            // Data longer than the input layer throws; shorter data leaves the remaining inputs
            // unchanged.
            for (int i = 0; i < data.Length; i++)
            {
                InputLayer[i].InputValue = data[i];
            }
        }
        public List<double> GetOutput()
        {
            // Inner neurons only read input values, so they can be computed in parallel; each one
            // sets its Signal when it is done.
            foreach (var neuron in InnerLayer)
            {
                ThreadPool.QueueUserWorkItem((obj) =>
                    {
                        ((Neuron)obj).UpdataOutputValue();
                    }, neuron);
            }
            foreach (var neuron in InnerLayer)
            {
                neuron.Wait();
            }
            // Output neurons read the inner outputs, so they run only after every inner neuron has
            // signalled.
            foreach (var neuron in OutputLayer)
            {
                neuron.UpdataOutputValue();
            }

            List<double> res = new List<double>();
            for (int i = 0; i < OutputLayer.Count; i++)
            {
                res.Add(OutputLayer[i].GetOutput());
            }
            return res;
        }
        public double Alpha = 0.8;
        /// <summary>
        /// Returns the summed absolute error over the outputs, or double.MaxValue when teachData
        /// does not match the output count.
        /// </summary>
        public double LearnOutputNeuron(double[] teachData)
        {
            double absSum = 0;
            if (teachData.Length != OutputLayer.Count)
            {
                return double.MaxValue;
            }
            GetOutput();
            for (int i = 0; i < teachData.Length; i++)
            {
                Neuron n = OutputLayer[i];
                double o = n.GetOutput();
                double e = (teachData[i] - o);
                absSum += Math.Abs(e);
                // The sigmoid derivative o(1-o) times the error: with target 1 and o = 0.8, e =
                // 0.2 and d = 0.2*0.8*0.2 = 0.032; an inner output of 0.5 then adds 0.8*0.032*0.5
                // = 0.0128 to that weight's delta.
                double d = e * (o) * (1 - o);
                for (int j = 0; j < n.InputCount; j++)
                {

                    n[j].DeltaWeight += Alpha * d * n[j].Input.GetOutput();
                }
                // V is subtracted in the neuron's sum, so its change takes the opposite sign.
                n.DeltaV += Alpha * (-1) * d;
                for (int j = 0; j < n.InputCount; j++)
                {
                    // One task per inner neuron feeding n; each inner neuron appears only once in
                    // n's inputs, so each task writes only its own inner neuron's deltas.
                    ThreadPool.QueueUserWorkItem((obj) =>
                        {
                            ((NeuronInput)obj).LearnInnerNeuron(o, d, Alpha);
                        }, n[j]);
                }
                for (int j = 0; j < n.InputCount; j++)
                {
                    n[j].Wait();
                }
                // Applied only after all the tasks finish, because they read n's current weights
                // to pass the error back.
                n.UpdataWeights();
            }
            return absSum;
        }
        /// <summary>
        /// Applies the accumulated deltas of the inner neurons in parallel, then those of the
        /// output neurons, and zeroes them.
        /// </summary>
        public void UpdataWeights()
        {
            foreach (var neuron in InnerLayer)
            {
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    ((Neuron)obj).UpdataWeights();
                }, neuron);
            }
            foreach (var neuron in InnerLayer)
            {
                neuron.Wait();
            }
            foreach (var neuron in OutputLayer)
            {
                neuron.UpdataWeights();
            }
        }
        /// <summary>
        /// Reads the format WriteNeuronDatas writes: one line with the three layer sizes, then one
        /// line per inner neuron and then per output neuron, each holding V followed by its input
        /// weights. The random values set by Initialize are overwritten.
        /// </summary>
        public Perceptron(TextReader tr)
        {
            var fields = tr.ReadLine().Split(',');
            Initialize(int.Parse(fields[0]), int.Parse(fields[1]), int.Parse(fields[2]));
            foreach (var neuron in InnerLayer)
            {
                fields = tr.ReadLine().Split(',');
                neuron.V = double.Parse(fields[0], CultureInfo.InvariantCulture);
                for (int i = 0; i < neuron.InputCount; i++)
                {
                    neuron[i].Weight = double.Parse(fields[i + 1], CultureInfo.InvariantCulture);
                }
            }
            foreach (var neuron in OutputLayer)
            {
                fields = tr.ReadLine().Split(',');
                neuron.V = double.Parse(fields[0], CultureInfo.InvariantCulture);
                for (int i = 0; i < neuron.InputCount; i++)
                {
                    neuron[i].Weight = double.Parse(fields[i + 1], CultureInfo.InvariantCulture);
                }
            }
        }
        public void WriteNeuronDatas(TextWriter tw)
        {
            tw.WriteLine("{0},{1},{2}",
                InputLayer.Count,
                InnerLayer.Count,
                OutputLayer.Count);
            foreach (var neuron in InnerLayer)
            {
                // Numbers are written here and parsed by the reading constructor in the invariant
                // culture, so a comma never stands for the decimal point.
                tw.Write(neuron.V.ToString(CultureInfo.InvariantCulture));
                for (int i = 0; i < neuron.InputCount; i++)
                {
                    tw.Write("," + neuron[i].Weight.ToString(CultureInfo.InvariantCulture));

                }
                tw.WriteLine("");
            }
            foreach (var neuron in OutputLayer)
            {
                tw.Write(neuron.V.ToString(CultureInfo.InvariantCulture));
                for (int i = 0; i < neuron.InputCount; i++)
                {
                    tw.Write("," + neuron[i].Weight.ToString(CultureInfo.InvariantCulture));

                }
                tw.WriteLine("");
            }
        }
    }

    public class NeuronInput
    {
        /// <summary>
        /// Source neuron whose output this connection carries into the neuron that owns it.
        /// </summary>
        public Neuron Input;
        public double Weight;
        public double DeltaWeight;
        /// <summary>
        /// Set by LearnInnerNeuron when its error propagation is finished.
        /// </summary>
        public AutoResetEvent Signal = new AutoResetEvent(false);
        public NeuronInput(Neuron n, double weight)
        {
            Input = n;
            Weight = weight;
        }
        public override string ToString()
        {
            return Input + " w:" + Weight.ToString("0.0000");
        }
        public void LearnInnerNeuron(double o, double d, double Alpha)
        {
            var oj = Input.GetOutput();
            // Error term of the inner neuron, its sigmoid derivative times the connecting weight
            // and the output neuron's d: with oj = 0.5, weight 0.4 and d = 0.032 it is
            // 0.25*0.4*0.032 = 0.0032.
            double dj = oj * (1 - oj) * Weight * d;
            for (int j = 0; j < Input.InputCount; j++)
            {
                Input[j].DeltaWeight += Alpha * Input[j].Input.GetOutput() * dj;
            }
            Input.DeltaV += Alpha * (-1) * dj;
            Signal.Set();
        }
        public void Wait()
        {
            Signal.WaitOne();
        }
    }
    public class Neuron
    {
        public double V { get; set; }
        public double DeltaV;
        public List<NeuronInput> inputs = new List<NeuronInput>();
        public AutoResetEvent Signal = new AutoResetEvent(false);

        public Neuron()
        {
            V = 0;
        }
        /// <summary>
        /// Applies the accumulated deltas to V and the weights, then zeroes them so the next batch
        /// starts from nothing.
        /// </summary>
        public void UpdataWeights()
        {
            V += DeltaV;
            DeltaV = 0;
            foreach (var input in inputs)
            {
                input.Weight += input.DeltaWeight;
                input.DeltaWeight = 0;
            }
            Signal.Set();
        }
        public void AddInput(Neuron n)
        {
            // Starts at weight 1.0, which InitializeWeightsAtRandom replaces.
            inputs.Add(new NeuronInput(n, 1.0));
        }
        public void InitializeWeightsAtRandom()
        {
            // The threshold and the weights are drawn uniformly from [-1, 1).
            V = (rand.NextDouble() * 2 - 1);
            foreach (var input in inputs)
            {
                input.Weight = (rand.NextDouble() * 2 - 1);
            }
        }

        public NeuronInput this[int index]
        {
            get { return inputs[index]; }
        }
        public int InputCount
        {
            get { return inputs.Count; }
        }
        public static double SigmoidFunction(double u)
        {
            // Maps any sum into (0,1); a sum of 0 gives 0.5.
            return 1 / (1 + Math.Exp(-u));
        }
        /// <summary>
        /// One generator with a fixed seed is shared by all neurons, so the same sequence of
        /// creations yields the same weights on every run.
        /// </summary>
        private static Random rand = new Random(65536);
        public double UpdataOutputValue()
        {
            double sum = 0;
            foreach (var input in inputs)
            {
                sum += (input.Weight * input.Input.GetOutput());
            }
            // Weighted sum minus the threshold V: weights 1 and -1 on outputs 1 and 0.5 with V =
            // 0.5 give 0, so the output is 0.5.
            sum -= V;
            outputValue = SigmoidFunction(sum);
            Signal.Set();
            return outputValue;
        }
        public void Wait()
        {
            Signal.WaitOne();
        }
        double outputValue = 0;

        public virtual double GetOutput()
        {
            return outputValue;
        }

        public override string ToString()
        {
            return "Out:" + GetOutput();
        }

    }

    /// <summary>
    /// Its output is just the value stored in InputValue; it has no inputs of its own and uses no
    /// threshold.
    /// </summary>
    public class InputNeuron : Neuron
    {
        private double inputValue;
        public double InputValue
        {
            get { return inputValue; }
            set { inputValue = value; }
        }
        public override double GetOutput()
        {
            return inputValue;
        }
    }

}
