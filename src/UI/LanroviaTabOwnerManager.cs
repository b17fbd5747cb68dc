/*
 * Holds the single ILanroviaTabOwner for the whole process. The last call to SetTabOwnerManager
 * wins, and TabOwner stays null until one is made.
 */
namespace Lanrovia.Common.UI
{
    /// <summary>
    /// タブオーナーの管理クラス。
    /// </summary>
    public static class LanroviaTabOwnerManager
    {
        private static ILanroviaTabOwner currentOwner;
        public static void SetTabOwnerManager(ILanroviaTabOwner owner)
        {
            currentOwner = owner;
        }
        public static ILanroviaTabOwner TabOwner
        {
            get { return currentOwner; }
        }
    }
}
