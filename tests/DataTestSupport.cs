using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lanrovia.Common.Song;

namespace Lanrovia.Common.Tests.Data
{
    /// <summary>Test data, temp folders, the caller's MP3 decoder and closing of message boxes.</summary>
    static class DataTestSupport
    {
        public static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        public static string NewTempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "lanrovia-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A copy of a data file in dir (the folder is made when missing).</summary>
        public static string CopyData(string name, string dir)
        {
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.Copy(DataFile(name), path, true);
            return path;
        }

        public static void RegisterMp3Decoder()
        {
            AudioDecoderManager.Manager.RegisterAudioDecoder(".mp3", new Mp3AudioDecoder());
        }

        /// <summary>Runs action, closing each form it opens on this thread (message boxes); returns how many were closed.</summary>
        public static int CloseBoxesDuring(Action action)
        {
            int closed = 0;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToArray())
                    {
                        form.Close();
                        closed++;
                    }
                };
                timer.Start();
                action();
            }
            return closed;
        }
    }
}
