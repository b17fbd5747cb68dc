/*
 * Reads title, artist and album from an MP3 file, first from a trailing ID3v1 block and otherwise
 * from a leading ID3v2 header, whose frames are walked up to the tag's declared end. An exception
 * anywhere while reading, or a file with neither tag, gives null. Fields that are not found stay
 * empty strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Lanrovia.Common
{
    public class ID3Tag
    {
        public static ID3Tag FromMP3File(string mp3file)
        {
            try
            {
                var id3 = ID3v1.Read(mp3file);
                // A v1 block wins whenever one is present, even if the file also has a v2 tag.
                return id3 != null ? id3 : ID3v2.Read(mp3file);
            }
            catch
            {
                return null;
            }
        }

        public string Format = string.Empty;
        public string Title = string.Empty;
        public string Artist = string.Empty;
        public string Album = string.Empty;

        #region ID3V1

        static class ID3v1
        {
            static readonly Encoding ShiftJIS = Encoding.GetEncoding("Shift_JIS");

            public static ID3Tag Read(string mp3file)
            {
                using (var file = File.OpenRead(mp3file))
                {
                    var id3buffer = new byte[128];
                    // The fixed 128-byte v1 block sits at the very end. On a file shorter than 128
                    // bytes this Seek throws, and FromMP3File turns that into null.
                    file.Seek(-128, SeekOrigin.End);
                    file.Read(id3buffer, 0, 128);

                    if(Encoding.ASCII.GetString(id3buffer, 0, 3) == "TAG")
                    {
                        // Title, artist and album are 30-byte fields at offsets 3, 33 and 63,
                        // decoded as Shift_JIS.
                        var title = GetString(id3buffer, 3);
                        var artist = GetString(id3buffer, 33);
                        var album = GetString(id3buffer, 63);

                        return new ID3Tag { Format = "ID3v1", Title = title, Artist = artist, Album = album };
                    }
                }
                return null;
            }

            private static string GetString(byte[] buffer, int index)
            {
                // The length runs to the first zero byte within the 30-byte field, or fills it. For
                // example, a zero at offset 10 gives 7 title bytes starting at offset 3.
                var zero = Array.IndexOf(buffer, (byte)0, index, 30);
                var count = zero < 0 ? 30 : zero - index;
                return ShiftJIS.GetString(buffer, index, count);
            }
        }

        #endregion

        #region ID3v2

        static class ID3v2
        {
            static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

            public static ID3Tag Read(string mp3file)
            {
                using (var reader = new BinaryReader(File.OpenRead(mp3file)))
                {
                    if(Encoding.ASCII.GetString(reader.ReadBytes(3)) == "ID3")
                    {
                        // The two version bytes are read little-endian, so bytes 03 00 give 3 and
                        // 02 00 give 2. The value equals the major version while the revision byte
                        // is zero.
                        var version = reader.ReadInt16();
                        var b = reader.ReadByte();
                        // The size is four 7-bit groups and counts the bytes after the 10-byte
                        // header. The stream now stands at 10, so the sum is the absolute end of
                        // the tag.
                        var end = ReadSize(reader) + (int)reader.BaseStream.Position;

                        // Flag bit 0x40 marks an extended header, which is skipped using its own
                        // size field.
                        if((b & 0x40) != 0)
                        {
                            //拡張ヘッダーがついているのでスキップ
                            var size = ReadSize(reader);
                            reader.BaseStream.Seek(size, SeekOrigin.Current);
                        }

                        // Version 2 frames have 3-character ids and 3-byte sizes. Every other
                        // version goes to the 4-character reader.
                        if(version == 2)
                        {
                            return ReadID3v22(reader, end);
                        }
                        else
                        {
                            return ReadID3v23_v24(reader, end, version);
                        }
                    }
                }
                return null;
            }

            private static ID3Tag ReadID3v22(BinaryReader reader, int end)
            {
                var id3 = new ID3Tag { Format = "ID3v2.2" };
                // Zero padding after the last frame reads as frames of size 0 that consume only
                // their 6 header bytes, so the loop still reaches end.
                while (reader.BaseStream.Position < end)
                {
                    var tag = Encoding.ASCII.GetString(reader.ReadBytes(3));
                    var buf = reader.ReadBytes(3);
                    // A plain big-endian number. For example, bytes 00 01 05 give 256 + 5 = 261.
                    var size = (buf[0] << 16) | (buf[1] << 8) | buf[2];

                    switch(tag)
                    {
                        case "TT2":
                            id3.Title = ReadText(reader, size);
                            break;
                        case "TP1":
                            id3.Artist = ReadText(reader, size);
                            break;
                        case "TAL":
                            id3.Album = ReadText(reader, size);
                            break;
                        default:
                            //ゴミなのでスキップ
                            reader.BaseStream.Seek(size, SeekOrigin.Current);
                            break;
                    }
                }
                return id3;
            }

            private static ID3Tag ReadID3v23_v24(BinaryReader reader, int end, short version)
            {
                var id3 = new ID3Tag { Format = string.Format("ID3v2.{0}", version) };
                while (reader.BaseStream.Position < end)
                {
                    var tag = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    // Four-byte size, a plain big-endian number in v2.3 and 7-bit groups in v2.4,
                    // followed by the two frame flag bytes, which are read and ignored.
                    var size = version == 3 ? reader.ReadBytes(4).Aggregate(0, (n, x) => (n << 8) | x) : ReadSize(reader);
                    reader.ReadByte();
                    reader.ReadByte();

                    switch (tag)
                    {
                        case "TIT2":
                            id3.Title = ReadText(reader, size);
                            break;
                        case "TPE1":
                            id3.Artist = ReadText(reader, size);
                            break;
                        case "TALB":
                            id3.Album = ReadText(reader, size);
                            break;
                        default:
                            //ゴミなのでスキップ
                            reader.BaseStream.Seek(size, SeekOrigin.Current);
                            break;
                    }
                }
                return id3;
            }

            private static int ReadSize(BinaryReader reader)
            {
                var buf = reader.ReadBytes(4);
                return (buf[0] << 21) | (buf[1] << 14) | (buf[2] << 7) | buf[3];
            }

            private static string ReadText(BinaryReader reader, int size)
            {
                // The first byte selects the encoding. A value of 0 means the remaining size − 1
                // bytes are Latin-1, 2 UTF-16BE with no mark and 3 UTF-8. A value of 1 is read as
                // UTF-16 with a two-byte mark that selects big-endian only for FE FF, leaving
                // size − 3 bytes of text.
                var textEncoding = reader.ReadByte();
                if(textEncoding == 0)
                {
                    return Latin1.GetString(reader.ReadBytes(size - 1));
                }
                else if(textEncoding == 2 || textEncoding == 3)
                {
                    return (textEncoding == 2 ? Encoding.BigEndianUnicode : Encoding.UTF8).GetString(reader.ReadBytes(size - 1));
                }
                else
                {
                    var buf = reader.ReadBytes(2);
                    var encoding = (buf[0] == 0xFE && buf[1] == 0xFF) ? Encoding.BigEndianUnicode : Encoding.Unicode;
                    return encoding.GetString(reader.ReadBytes(size - 3));
                }
            }
        }

        #endregion
    }
}
