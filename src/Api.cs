/*
 * Utility functions shared by the file formats. The setting pair writes each public field as a
 * tab-separated name-and-values line through ToText and rebuilds it from such a line through
 * FromText. Both use the invariant culture, and floating values use the round-trip "R" format so
 * they read back exactly as written. The remaining helpers hash text or file heads to lowercase
 * hex, decode hex, convert between relative and absolute paths, Deflate-compress byte arrays into
 * rewound MemoryStreams, and move paths from one root folder to another.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using CTUtilCLR;

namespace Lanrovia.Common
{
    /// <summary>
    /// Helpers shared by the file formats: setting lines, hashes, paths and compression.
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// Writes each public instance field of target as a line "Name\tvalue"; an array, a vector
        /// or a quaternion gives one tab-separated value per element. IntPtr fields are skipped.
        /// </summary>
        public static void SaveSettingParams(object target, TextWriter tw, string context)
        {
            // Only public instance fields are written. Properties and private fields are never
            // saved.
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(target);
                Array array = value as Array;
                // An array becomes the texts of its elements joined by tabs. A vector element adds
                // three values of its own.
                string text = array != null
                    ? string.Join("\t", array.Cast<object>().Select(ToText))
                    : ToText(value);
                // ToText returns null for a null value or any type it does not handle, such as
                // IntPtr, so such fields produce no line.
                if (text != null)
                {
                    tw.WriteLine(field.Name + "\t" + text);
                }
            }
        }

        /// <summary>
        /// Parses one line written by SaveSettingParams into the field of that name. Empty lines
        /// and unknown names are ignored; a failure is written to the error log with context.
        /// </summary>
        public static void LoadSettingParams(object target, string line, string context)
        {
            if (string.IsNullOrEmpty(line))
            {
                return;
            }
            string[] items = line.Split('\t');
            // The field name is trimmed but the value items are not, so they must parse as
            // written.
            FieldInfo field = target.GetType().GetField(items[0].Trim(), BindingFlags.Public | BindingFlags.Instance);
            if (field == null || field.FieldType == typeof(IntPtr))
            {
                return;
            }
            try
            {
                Type type = field.FieldType;
                if (type.IsArray)
                {
                    // The array length is the number of items after the name: "Sizes\t1\t2\t3"
                    // gives an array of three.
                    Array array = Array.CreateInstance(type.GetElementType(), items.Length - 1);
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(FromText(type.GetElementType(), items, i + 1), i);
                    }
                    field.SetValue(target, array);
                }
                else
                {
                    field.SetValue(target, FromText(type, items, 1));
                }
            }
            catch (Exception ex)
            {
                // A parse failure leaves the field with its previous value and logs the context
                // and the raw line.
                LanroviaErrorManager.WriteError(context + "\r\n" + line, ex);
            }
        }

        private static string ToText(object value)
        {
            var inv = CultureInfo.InvariantCulture;
            if (value is string || value is Enum || value is bool) return value.ToString();
            // "R" keeps enough digits for the float or double to parse back to the same bits.
            if (value is float) return ((float)value).ToString("R", inv);
            if (value is double) return ((double)value).ToString("R", inv);
            if (value is int || value is uint || value is byte) return Convert.ToString(value, inv);
            // A colour is stored as its signed ARGB integer. Opaque red, for example, is -65536.
            if (value is Color) return ((Color)value).ToArgb().ToString(inv);
            if (value is CtVector3D)
            {
                var v = (CtVector3D)value;
                return string.Join("\t", new[] { v.X, v.Y, v.Z }.Select(f => f.ToString("R", inv)));
            }
            if (value is CtQuaternion)
            {
                var q = (CtQuaternion)value;
                return string.Join("\t", new[] { q.X, q.Y, q.Z, q.W }.Select(f => f.ToString("R", inv)));
            }
            return null;
        }

        /// <summary>
        /// Reads the value starting at items[index]. A vector consumes the next two items as well
        /// and a quaternion the next three, in X, Y, Z, W order. An unsupported type throws
        /// NotSupportedException, which LoadSettingParams catches and logs.
        /// </summary>
        private static object FromText(Type type, string[] items, int index)
        {
            var inv = CultureInfo.InvariantCulture;
            string s = items[index];
            if (type == typeof(string)) return s;
            // Enum.Parse accepts the member name that ToString wrote.
            if (type.IsEnum) return Enum.Parse(type, s);
            if (type == typeof(bool)) return bool.Parse(s);
            if (type == typeof(float)) return float.Parse(s, inv);
            if (type == typeof(double)) return double.Parse(s, inv);
            if (type == typeof(int)) return int.Parse(s, inv);
            if (type == typeof(uint)) return uint.Parse(s, inv);
            if (type == typeof(byte)) return byte.Parse(s, inv);
            if (type == typeof(Color)) return Color.FromArgb(int.Parse(s, inv));
            if (type == typeof(CtVector3D))
            {
                return new CtVector3D(float.Parse(s, inv), float.Parse(items[index + 1], inv), float.Parse(items[index + 2], inv));
            }
            if (type == typeof(CtQuaternion))
            {
                return new CtQuaternion(float.Parse(s, inv), float.Parse(items[index + 1], inv),
                    float.Parse(items[index + 2], inv), float.Parse(items[index + 3], inv));
            }
            throw new NotSupportedException(type.ToString());
        }

        public static string GetMD5String(string text)
        {
            // Text is hashed as UTF-8, so the same string gives the same hash regardless of
            // culture.
            return GetMD5String(Encoding.UTF8.GetBytes(text));
        }

        public static string GetMD5String(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(data));
            }
        }

        public static string GetSha256HashString(string text)
        {
            using (var sha = SHA256.Create())
            {
                return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        /// <summary>
        /// The bytes that a hexadecimal string stands for.
        /// </summary>
        public static byte[] GetByteForm16String(string hex)
        {
            // Two hex digits make one byte, so "0aff" gives 0x0A, 0xFF. Integer division drops a
            // trailing odd digit.
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// The MD5 of the first count bytes of a file, in hex.
        /// </summary>
        public static string GetFileHashString(string path, int count)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // At most count bytes are read. The loop repeats because one Read call may return
                // fewer bytes than asked.
                var buffer = new byte[Math.Min(count, fs.Length)];
                int read = 0;
                while (read < buffer.Length)
                {
                    int n = fs.Read(buffer, read, buffer.Length - read);
                    if (n <= 0) break;
                    read += n;
                }
                return GetMD5String(buffer);
            }
        }

        public static string GetRelativePath(string baseDir, string path)
        {
            // The trailing separator makes Uri treat baseDir as a folder; without it,
            // MakeRelativeUri would measure from its parent. For example, base C:\a\b with
            // C:\a\b\c\d.txt gives c\d.txt.
            var baseUri = new Uri(Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            var relative = baseUri.MakeRelativeUri(new Uri(Path.GetFullPath(path)));
            // Uri escapes characters such as spaces (%20), so the result is unescaped and its
            // forward slashes are turned back into the platform separator.
            return Uri.UnescapeDataString(relative.ToString()).Replace('/', Path.DirectorySeparatorChar);
        }

        public static string GetAbsolutePath(string baseDir, string relativePath)
        {
            // Path.Combine returns relativePath itself when it is already rooted, so absolute
            // paths pass through.
            return Path.GetFullPath(Path.Combine(baseDir, relativePath));
        }

        public static MemoryStream CompresStream(byte[] data)
        {
            var ms = new MemoryStream();
            // leaveOpen is true, so disposing the DeflateStream flushes the compressed data
            // without closing ms. The stream is then rewound so callers read from the start.
            using (var ds = new DeflateStream(ms, CompressionMode.Compress, true))
            {
                ds.Write(data, 0, data.Length);
            }
            ms.Position = 0;
            return ms;
        }

        public static MemoryStream Decompress(byte[] data)
        {
            var ms = new MemoryStream();
            // Both streams are released after the copy, and the output is rewound to its start
            // before being returned.
            using (var ds = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                ds.CopyTo(ms);
            }
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// path with its srcRoot prefix replaced by destRoot when it lies inside that folder (it is
        /// srcRoot, or srcRoot is followed by a directory separator); other paths come back unchanged.
        /// </summary>
        public static string RenameFile(string srcRoot, string path, string destRoot)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // The prefix match is ordinal. The separator check stops srcRoot C:\data from matching
            // C:\database\x while still matching C:\data\x, which becomes destRoot + \x.
            if (path.StartsWith(srcRoot, StringComparison.Ordinal) && (path.Length == srcRoot.Length
                || separators.Contains(path[srcRoot.Length]) || separators.Contains(srcRoot.LastOrDefault())))
            {
                return destRoot + path.Substring(srcRoot.Length);
            }
            return path;
        }

        private static string ToHex(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                // "x2" gives two lowercase digits per byte, so an MD5 becomes 32 characters.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
