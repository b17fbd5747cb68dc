/*
 * Stand-in for the 3D engine's managed wrapper CTUtilCLR: the renderer handle that the stage
 * models draw through. Nothing here draws, so it holds nothing.
 */
namespace CTUtilCLR
{
    public class CtGraphicsInterface
    {
    }
}
