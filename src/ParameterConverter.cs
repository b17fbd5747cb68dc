/*
 * Maps t in the range 0 to 1 through a table of evenly spaced samples by linear interpolation. The
 * built-in table gives a slow-in, slow-out curve.
 */
using System;
namespace Lanrovia.Common
{
    /// <summary>
    /// 整数から与えられた二つの値の間の値を取得するための仕組み
    /// </summary>
    public static class ParameterConverter
    {
        static  float[] slowInslowOut = {
             0, 0.03f, 0.07f, 0.15f, 0.3f, 0.5f, 0.7f, 0.85f, 0.93f, 0.97f, 1
        };

        public static float Convert(float t, float[] table)
        {
            // For example, t = 0.25 on the 11-entry table gives 2.5, so index 2, blending 0.07 and
            // 0.15 halfway to 0.11. Any t of 1 or more returns the last entry.
            int baseIndex = (int)Math.Floor(t * (table.Length - 1));
            int nextIndex = baseIndex + 1;
            if (nextIndex >= table.Length) return table[table.Length - 1];
            float value0 = table[baseIndex];
            float value1 = table[nextIndex];
            float fraction = (t * (table.Length - 1)) - baseIndex;
            return (1 - fraction) * value0 + fraction * value1;
        }

        public static float ConvertSlowInSlowOut(float t)
        {
            return Convert(t, slowInslowOut);
        }


    }
}
