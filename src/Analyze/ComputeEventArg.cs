/*
 * Carries a step counter and a maximum element value as event data.
 */
namespace Lanrovia.Common.Analyze
{
    public class ComputeEventArg
    {
        public int step;
        public double MaxElement;
    }
}
