using System.Drawing;
using System.IO;
using System.Reflection;

namespace Lanrovia.Common.UI
{
    /// <summary>
    /// Base of the skins. A skin file holds lines "FieldName\tvalue": a colour as "R,G,B",
    /// "A,R,G,B" or an HTML colour, an image as a file name relative to the skin file. Each sets
    /// the public field of that name; fields the file does not name keep their defaults.
    /// </summary>
    public class SkinBase
    {
        public SkinBase()
        {
        }

        /// <param name="settingFileName">The skin file, or the skin folder that holds fixedFileName.</param>
        /// <param name="fixedFileName">The skin file's name inside a skin folder.</param>
        public SkinBase(string settingFileName, string fixedFileName)
        {
            string fileName = Directory.Exists(settingFileName) ? Path.Combine(settingFileName, fixedFileName) : settingFileName;
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] items = line.Split('\t');
                if (items.Length < 2) continue;
                FieldInfo field = GetType().GetField(items[0].Trim());
                if (field == null) continue;
                string value = items[1].Trim();
                if (field.FieldType == typeof(Color))
                {
                    string[] c = value.Split(',');
                    field.SetValue(this, c.Length == 3 ? Color.FromArgb(int.Parse(c[0]), int.Parse(c[1]), int.Parse(c[2]))
                        : c.Length == 4 ? Color.FromArgb(int.Parse(c[0]), int.Parse(c[1]), int.Parse(c[2]), int.Parse(c[3]))
                        : ColorTranslator.FromHtml(value));
                }
                else if (field.FieldType == typeof(Bitmap))
                {
                    field.SetValue(this, new Bitmap(Path.Combine(dir, value)));
                }
            }
        }
    }
}
