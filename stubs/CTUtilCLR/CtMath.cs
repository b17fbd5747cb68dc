/*
 * Stand-in for the 3D engine's managed wrapper CTUtilCLR: its small maths helpers.
 */
namespace CTUtilCLR
{
    public static class CtMath
    {
        /// <summary>value limited to min..max; min wins when max is below it.</summary>
        public static float Clamp(float value, float min, float max)
        {
            if (value > max) value = max;
            if (value < min) value = min;
            return value;
        }

        /// <summary>value limited to min..max; min wins when max is below it.</summary>
        public static int Clamp(int value, int min, int max)
        {
            if (value > max) value = max;
            if (value < min) value = min;
            return value;
        }
    }
}
