/*
 * Implements the factory interface by returning a new DanceMotionInformation built from the given
 * model and motion, with no other work.
 */
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.Model;

namespace Lanrovia.Common.DanceMotion
{
    public class DanceMotionInformationFactory : IDanceMotionInformationFactory
    {
        #region IDanceMotionInformationFactory Members

        public DanceMotionInformation CreateDanceMotionInformation(IDanceModel model, IDanceMotion motion)
        {
            return new DanceMotionInformation(model, motion);
        }

        #endregion
    }
}
