/*
 * Holds the motion edit mode's preview state: whether a preview is shown and which motion leaf it
 * shows.
 */
using System.Runtime.Serialization;
using Lanrovia.Common.DanceMotion;

namespace Lanrovia.Common.CommonFormats
{
    [DataContract()]
    public class MotionEditModeSetting
    {
        public bool IsPreviewMotion;
        public IDanceMotionLeaf PreviewMotion;

        public MotionEditModeSetting()
        {

        }
    }
}
