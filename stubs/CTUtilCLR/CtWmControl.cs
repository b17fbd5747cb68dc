/*
 * Stand-in for the 3D engine's managed wrapper CTUtilCLR: the Windows Forms control the engine
 * draws its 3D view on. Here it is a plain Control.
 */
using System.Windows.Forms;

namespace CTUtilCLR
{
    public class CtWmControl : Control
    {
    }
}
