/*
 * Holds a stage background's texture number, translate scale, horizontal and vertical ranges and
 * file path. Setting FileFullPath also sets FileName from it, and both ranges start at 1.
 */
using System.IO;

namespace Lanrovia.Common.Model
{
    public class StageBackGround
    {
        public int BackGroundTextureIDNumber { get; set; }

        public float TranslateScale { get; set; }

        public float HorizontalRange { get; set; }
        public float VerticalRange { get; set; }
        public string FileName { get; set; }
        public string FileFullPath
        {
            get
            {
                return fileFullPath;
            }
            set
            {
                fileFullPath = value;
                FileName = Path.GetFileName(fileFullPath);
            }
        }
        string fileFullPath = "";

        public StageBackGround() {
            HorizontalRange = 1;
            VerticalRange = 1;
        }
    }
}
