using System;
using System.IO;

namespace Lanrovia.Common
{
    /// <summary>
    /// Facts about the running application that the library needs. The application may set
    /// CurrentUtil to its own subclass; until then a default instance is used.
    /// </summary>
    public class TorsaviaApplicationUtilBase
    {
        private static TorsaviaApplicationUtilBase currentUtil = new TorsaviaApplicationUtilBase();
        public static TorsaviaApplicationUtilBase CurrentUtil
        {
            get { return currentUtil; }
            set { currentUtil = value; }
        }

        /// <summary>
        /// The per-user folder for the application's data, created if missing.
        /// </summary>
        public virtual string ApplicationDataDirectory
        {
            get
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lanrovia");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// An id stable for this machine and user: the hex MD5 of the machine and user names.
        /// </summary>
        public virtual string PCID
        {
            get { return Api.GetMD5String(Environment.MachineName + "\t" + Environment.UserName); }
        }
    }
}
