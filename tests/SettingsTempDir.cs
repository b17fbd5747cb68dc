/*
 * Gives a test its own empty folder under the system temp path, with a random name, and deletes it
 * with all its contents on Dispose.
 */
using System;
using System.IO;

namespace Lanrovia.Common.Tests.Settings
{
    /// <summary>A new folder under the temp folder, deleted on Dispose.</summary>
    sealed class SettingsTempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());

        public SettingsTempDir() { Directory.CreateDirectory(Path); }

        /// <summary>
        /// Only joins the name onto the folder; nothing is created.
        /// </summary>
        public string File(string name) { return System.IO.Path.Combine(Path, name); }

        /// <summary>
        /// Folders that are locked or already gone raise IOException or a subclass, which is
        /// swallowed so cleanup cannot fail a test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }
}
