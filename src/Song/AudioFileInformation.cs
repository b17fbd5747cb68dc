/*
 * Holds an audio file's title, artist and album as plain settable properties, each starting as an
 * empty string rather than null until a loader fills it.
 */
namespace Lanrovia.Common.Song
{
    public class AudioFileInformation
    {
        public string Title {
            get { return title; }
            set { title = value; }
        }

        public string Artist {
            get { return artist; }
            set { artist = value; }
        }

        public string Album {
            get { return album; }
            set { album = value; }
        }

        private string title = string.Empty;
        private string artist = string.Empty;
        private string album = string.Empty;

        public AudioFileInformation()
        {
        }
    }
}
