/*
 * Computes radix-2 fast Fourier transforms of complex float data. Both convenience overloads build
 * the bit-reversal index table with bitScrollArray and then hand off to the main FFT. The main FFT
 * copies the input into the output arrays in bit-reversed order and runs bitSize butterfly stages
 * in place. FFT_out allocates the output arrays itself, while the ref overload needs
 * caller-supplied arrays of exactly 2^bitSize elements.
 */
using System;
using Lanrovia.Common;
namespace Lanrovia.SongLoader
{
    /// <summary>
    /// 音データを解析するクラス
    /// </summary>
    public class WaveAnalyzer
    {

        /// <summary>
        /// ビットサイズから直接高速フーリエ変換を行う
        /// (ビットを反転するマスク用の配列は生成されるため多少遅い。
        /// あらかじめマスク用の配列を生成して渡す方が処理速度はより速い)
        /// </summary>
        /// <param name="inputRe">入力データ(実部)</param>
        /// <param name="inputIm">入力データ(虚部)</param>
        /// <param name="outputRe">出力データ(実部)</param>
        /// <param name="outputIm">出力データ(虚部)</param>
        /// <param name="bitSize">FFTビットサイズ</param>
        public static void FFT(float[] inputRe, float[] inputIm, ref float[] outputRe, ref float[] outputIm, int bitSize)
        {
            // The table is rebuilt on every call. Callers transforming many blocks of one size can
            // build it once and use the six-argument overload.
            int[] reverseBitArray = bitScrollArray(1 << bitSize);
            FFT(inputRe, inputIm, ref outputRe, ref outputIm, bitSize, reverseBitArray);
        }

        public static void FFT_out(float[] inputRe, float[] inputIm, out float[] outputRe, out float[] outputIm, int bitSize)
        {
            int size = 1 << bitSize;
            int[] reverseBitArray = bitScrollArray(size);
            // Fresh arrays of exactly the right size meet the length check in the main FFT.
            outputRe = new float[size];
            outputIm = new float[size];
            FFT(inputRe, inputIm, ref outputRe, ref outputIm, bitSize, reverseBitArray);
        }

        /// <summary>
        /// 高速フーリエ変換
        /// </summary>
        /// <param name="inputRe">入力データ(実部)</param>
        /// <param name="inputIm">入力データ(虚部)</param>
        /// <param name="outputRe">出力データ(実部)</param>
        /// <param name="outputIm">出力データ(虚部)</param>
        /// <param name="bitSize">FFTビットサイズ</param>
        /// <param name="reverseBitArray">FFTデータ並べ替え用データ</param>
        public static void FFT(float[] inputRe, float[] inputIm, ref float[] outputRe, ref float[] outputIm, int bitSize, int[] reverseBitArray)
        {
            int dataSize = 1 << bitSize;

            // The outputs are filled in place rather than replaced, so they must already exist
            // with exactly dataSize elements. The inputs are read through the table, so they need
            // at least dataSize elements.
            if (outputRe == null || outputIm == null)
                throw new Exception("outputRe == null || outputIm == null");

            if (outputRe.Length != dataSize || outputIm.Length != dataSize)
                throw new Exception("outputRe.Length != dataSize || outputIm.Length != dataSize");

            // バタフライ演算のときに使われる添字用変数。j=i+ip
            int i, j;
            // バタフライ演算のときに使われる「ひと群れのデータ数」
            int number_of_data;
            // バタフライ演算のときに使われる「群れの数」
            int number_of_groups;
            // WN を求める時に利用
            float theta, wsin, wr, wi;
            // バタフライ演算で使われる複素数
            float pr, pi, qr, qi;

            //インプットデータをビットリバーサル順に並べ替え
            for (i = 0; i < dataSize; i++)
            {
                // Example for bitSize 3: the table is 0,4,2,6,1,5,3,7, so output slot 1 takes
                // input 4 and slot 3 takes input 6.
                outputRe[i] = inputRe[reverseBitArray[i]];
                outputIm[i] = inputIm[reverseBitArray[i]];
            }

            try
            {
                // FFT の段数分だけループ
                for (int trans = 1; trans <= bitSize; trans++)
                {
                    // Stage trans merges pairs of half-size blocks into blocks of 2^trans outputs.
                    // For bitSize 3, the block sizes are 2, 4 and 8.
                    number_of_data = 1 << trans;
                    number_of_groups = number_of_data >> 1;
                    int number_of_ip = number_of_data >> 1;
                    wr = 1f;
                    wi = 0f;
                    // The twiddle factor starts at 1 and is rotated clockwise by pi/number_of_ip
                    // after each group. This gives exp(-i*pi*gr/number_of_ip) without calling
                    // Math.Cos or Math.Sin per group, and the negative sine makes this the forward
                    // transform.
                    theta = (float)(Math.Cos(Math.PI / number_of_ip));
                    wsin = (float)(-Math.Sin(Math.PI / number_of_ip));
                    for (int gr = 0; gr < number_of_groups; gr++)
                    {
                        for (i = gr; i < dataSize; i += number_of_data)
                        {
                            j = i + number_of_ip;
                            // p is the twiddled upper element of the pair. j is written first,
                            // from the old value at i, and only then is i overwritten, giving x_i
                            // - p and x_i + p.
                            pr = outputRe[j] * wr - outputIm[j] * wi;
                            pi = outputRe[j] * wi + outputIm[j] * wr;
                            outputRe[j] = outputRe[i] - pr;
                            outputIm[j] = outputIm[i] - pi;
                            outputRe[i] = outputRe[i] + pr;
                            outputIm[i] = outputIm[i] + pi;
                        }
                        // This complex multiplication rotates the twiddle. qr and qi hold the
                        // results so that wr is not overwritten before wi's update uses it.
                        qr = wr * theta - wi * wsin;
                        qi = wr * wsin + wi * theta;
                        wr = qr;
                        wi = qi;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors during the stages are logged rather than thrown, and the outputs are left
                // partly transformed.
                LanroviaErrorManager.WriteError(string.Empty, e);
            }
        }

        /// <summary>
        /// FFT用のビットスクロール配列を取得する
        /// </summary>
        /// <param name="arraySize"></param>
        /// <returns></returns>
        public static int[] bitScrollArray(int arraySize)
        {
            // The table is built by doubling. The first tn entries are already set, and each one
            // gives its partner at h + tn by adding the current high bit nh, which halves on every
            // pass. This yields each position's bit-reversed index when arraySize is a power of
            // two.
            int[] reBitArray = new int[arraySize];
            int nh = arraySize >> 1;
            reBitArray[0] = 0;
            for (int tn = 1; tn < arraySize; tn <<= 1)
            {
                for (int h = 0; h < tn; h++)
                {
                    reBitArray[h + tn] = reBitArray[h] + nh;
                }
                nh >>= 1;
            }
            return reBitArray;
        }
    }
}
