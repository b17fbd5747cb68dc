/*
 * Shared pieces of the mcha-style binary format. They are a float ARGB color with component-wise
 * arithmetic, per-language text entries, static helpers that write and read strings and 3D
 * vectors, and ContentWriteFormat. ContentWriteFormat holds format settings and fills them from a
 * tab-separated config file. WriteString and ReadString form a pair: a UInt16 character count
 * followed by each character as a UInt16.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Lanrovia.Common.CommonFormats;
using System.Drawing;
using CTUtilCLR;

namespace Lanrovia.Common.CommonFormats
{
    #region 座標、ベクトル、クォータニオン関係

    /// <summary>
    /// Components are never clamped. Multiplying (1, 0.5, 0.5, 0.5) by (1, 0.2, 0, 1) gives (1,
    /// 0.1, 0, 0.5).
    /// </summary>
    public struct FloatColor
    {
        public FloatColor(float a, float r, float g, float b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }
        public float A;
        public float R;
        public float G;
        public float B;

        public static FloatColor operator +(FloatColor c1, FloatColor c2)
        {
            return new FloatColor() 
            { 
                A = c1.A + c2.A,
                R = c1.R + c2.R,
                G = c1.G + c2.G,
                B = c1.B + c2.B
            };
        }

        public static FloatColor operator *(FloatColor c1, FloatColor c2)
        {
            return new FloatColor() 
            { 
                A = c1.A * c2.A,
                R = c1.R * c2.R,
                G = c1.G * c2.G,
                B = c1.B * c2.B
            };
        }

        public static FloatColor operator *(FloatColor c1, float f)
        {
            return new FloatColor()
            {
                A = c1.A * f,
                R = c1.R * f,
                G = c1.G * f,
                B = c1.B * f
            };
        }

        public static FloatColor operator *(float f, FloatColor c1)
        {
            return new FloatColor()
            {
                A = c1.A * f,
                R = c1.R * f,
                G = c1.G * f,
                B = c1.B * f
            };
        }

        public override string ToString()
        {
            // Prints in A R G B order with two decimals, using the current culture's decimal
            // separator.
            return string.Format("{0:0.00} {1:0.00} {2:0.00} {3:0.00}", this.A, this.R, this.G, this.B);
        }


    }
  
    #endregion

    #region 文字列関係
    /// <summary>
    /// 各言語や表示用モデル名を格納する
    /// </summary>
    public class ModelStringData
    {
        public int LanguageID;
        public string Text;

        public ModelStringData()
        {
            LanguageID = 0;
            Text = "";
        }

        public ModelStringData(int id, string name)
        {
            LanguageID = id;
            Text = name;
        }

        public ModelStringData(MchaLanguageID id, string name)
        {
            LanguageID = (int)id;
            Text = name;
        }

        public ModelStringData(string name)
        {
            LanguageID = 0;
            Text = name;
        }

        /// <summary>
        /// Returns the text of the first entry whose LanguageID equals the id, or an empty string
        /// when none does.
        /// </summary>
        public static string GetText(MchaLanguageID id, IEnumerable<ModelStringData> data)
        {
            string ret = "";

            foreach(ModelStringData msd in data)
            {
                if (msd.LanguageID == (int)id)
                {
                    ret = msd.Text;
                    break;
                }
            }
            return ret;
        }
    }
    #endregion

    #region バイナリー読み書き関係

    /// <summary>
    /// バイナリデータをmcha形式で書き込むクラス
    /// </summary>
    public class ModelWriter
    {
        /// <summary>
        /// Writes each UTF-16 code unit as a UInt16, with no encoding step; "ab" becomes the count
        /// 2 then 0x61 and 0x62. Null and empty both write a count of 0, so null comes back as "".
        /// </summary>
        public static void WriteString(System.IO.BinaryWriter bw, string str)
        {
            if(string.IsNullOrEmpty(str))
            {
                UInt16 emptyLen = 0;
                bw.Write(emptyLen); //文字数
                return;
            }

            // The cast wraps longer strings: 65537 characters gives a count of 1, and only the
            // first character is written.
            UInt16 len = (UInt16)str.Length;
            bw.Write(len); //文字数
            for (UInt16 i = 0; i < len; i++)
            {
                if (i < str.Length)
                {
                    bw.Write((UInt16)str[i]);
                }
            }
            
        }

        public static void WriteVector3(System.IO.BinaryWriter bw, CtVector3D v)
        {
            bw.Write(v.X);
            bw.Write(v.Y);
            bw.Write(v.Z);
        }
    }

    /// <summary>
    /// バイナリデータをmcha形式で読み込むクラス
    /// </summary>
    public class ModelReader
    {
        /// <summary>
        /// Reads the count, then exactly that many UInt16 code units; a count of 0 yields "".
        /// </summary>
        public static string ReadString(System.IO.BinaryReader br)
        {
            //文字数取得
            UInt16 len = br.ReadUInt16();

            StringBuilder ret = new StringBuilder();
            for (UInt16 i = 0; i < len; i++)
            {
                ret.Append((char)br.ReadUInt16());
            }

            return ret.ToString();
        }


        /// <summary>
        /// Reads X, Y and Z in the same order WriteVector3 writes them.
        /// </summary>
        public static CtVector3D ReadVector3(System.IO.BinaryReader br)
        {
            CtVector3D ret = new CtVector3D();
            ret.X = br.ReadSingle();
            ret.Y = br.ReadSingle();
            ret.Z = br.ReadSingle();

            return ret;
        }
    }

    /// <summary>
    /// Mcha形式読み書き共通フォーマット
    /// </summary>
    public class ContentWriteFormat
    {
        public ContentWriteFormat()
        {
            TextureDirectory = "";
            CompressMode = 1;
            Version = 1.1F;
            HeaderCheckSum = "Mstg";
            CopyRights = new List<string>();
            ModelNames = new List<ModelStringData>();
            Thumbnail = null;
            Extension = 0;
        }

        public string TextureDirectory;

        public byte CompressMode;
        public float Version;

        public string HeaderCheckSum;
        public List<string> CopyRights;
        public List<ModelStringData> ModelNames;
        public List<string> EmbeddedMvhList = new List<string>();
        public Bitmap Thumbnail;
        public byte Extension;
        public bool IsUseJpegTexture;
        public int TextureCount;

        /// <summary>
        /// All permission bits are set unless a caller clears them.
        /// </summary>
        public uint PermissionFlags = 0xFFFFFFFF;

        public List<ModelStringData> WarringMassages = new List<ModelStringData>();

        public void LoadConfig(System.IO.StreamReader sr, string modelFileName)
        {
            while (sr.Peek() > -1)
            {
                try
                {
                    string line = sr.ReadLine();

                    if (string.IsNullOrEmpty(line))
                        continue;

                    if (line[0] == '#')
                        continue;

                    string[] items = line.Split('\t');

                    if (items[0].Equals("CompressMode") && items.Length == 2)
                    {
                        CompressMode = byte.Parse(items[1]);
                    }
                    else if (items[0].Equals("Version") && items.Length == 2)
                    {
                        // float.Parse uses the current culture, so the decimal separator in the
                        // file must match it.
                        Version = float.Parse(items[1]);
                    }
                    else if (items[0].Equals("HeaderCheckSum") && items.Length == 2)
                    {
                        HeaderCheckSum = items[1];
                    }
                    else if (items[0].Equals("Copyright") && items.Length == 2)
                    {
                        CopyRights.Add(items[1]);
                    }
                    else if (items[0].Equals("ModelName") && items.Length == 3)
                    {
                        ModelStringData msd = new ModelStringData();
                        msd.LanguageID = int.Parse(items[1]);
                        msd.Text = items[2];
                        ModelNames.Add(msd);
                    }
                    else if (items[0].Equals("ThumbnailFile") && items.Length == 2)
                    {
                        // A relative thumbnail name resolves against the model file's folder;
                        // Path.Combine keeps an absolute one unchanged.
                        string thumbnailPath = Path.Combine(Path.GetDirectoryName(modelFileName), items[1]);
                        Thumbnail = new Bitmap(thumbnailPath);
                    }
                    else if (items[0].Equals("Extension") && items.Length == 2)
                    {
                        Extension = byte.Parse(items[1]);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                }
            }
        }

        #endregion

    }
}
