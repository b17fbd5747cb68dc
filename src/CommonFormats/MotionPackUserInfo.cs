/*
 * Stores a user name; MotionPack compares it with the static provider's name to judge locking.
 */
using System.Runtime.Serialization;

namespace Lanrovia.Common.CommonFormats
{
    [DataContract()]
    public class MotionPackUserInfo : IMotionPackUserInfoProvider
    {
        private string userName;

        public string UserName { get { return this.userName; } set { this.userName = value; } }
    }
}
