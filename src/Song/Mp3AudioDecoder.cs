/*
 * Implements the audio decoder interface for .mp3 files: decoding hands the file to MusicDecoder
 * to produce PCM bytes, and metadata comes from the ID3 tag with the file name as the fallback
 * title. For playback, GetPlayableMP3FileName copies the audio found between a leading ID3v2 tag
 * and an optional trailing ID3v1 tag into a temporary file under a fixed name, and
 * ReleaseResources deletes that file. Every copy reuses the same temp path, so a later call
 * overwrites the file an earlier call returned. SetApplicationVersion changes that shared name for
 * all instances at once.
 */
using System;
using System.Text;
using System.Windows.Forms;
using CTUtilCLR;
using System.IO;

namespace Lanrovia.Common.Song
{
    public class Mp3AudioDecoder : IAudioDecoder
    {
        /// <summary>
        /// Static, so the name is shared by every instance and by the static helpers below.
        /// </summary>
        private static string tmpMp3FileName = "torsaviaTmpMp3.mp3";
        public static string TmpMp3FileName
        {
            get { return tmpMp3FileName; }
            set { tmpMp3FileName = value; }
        }

        public void SetApplicationVersion(string versionStr)
        {
            // e.g. a version string "2" makes the temp file name "torsaviaTmpMp32.mp3".
            tmpMp3FileName = "torsaviaTmpMp3" + versionStr + ".mp3";
        }

        public string DecoderName
        {
            get { return "Torsavia ACM Driver MP3 Decoder"; }
        }

        public string[] GetSupportedExtensions()
        {
            return new string[] { ".mp3" };
        }

        /// <summary>
        /// 音楽ファイルをPCMデータに変換する
        /// </summary>
        /// <param name="fileName">入力ファイル名パス</param>
        /// <param name="channel">出力チャンネル</param>
        /// <param name="smaplerate">サンプリングレート</param>
        /// <param name="samplebits">解像度</param>
        /// <returns>出力されたPCMデータ</returns>
        public byte[] Decode(string fileName, int channel, int smaplerate, int samplebits)
        {
            byte[] data = null;

            // Files with another extension return null without decoding; a decoding failure is
            // logged and also yields null, so callers must check for null.
            if (Path.GetExtension(fileName).ToLower().Equals(".mp3"))
            {
                try
                {
                    data = MusicDecoder.DecodeFromMp3ToWave(fileName, channel, smaplerate, samplebits);
                }
                catch(Exception ex)
                {
                    LanroviaErrorManager.WriteError("Fail to decode MP3 file", ex);
                }
            }
            return data;
        }

        public AudioFileInformation LoadInformation(string fileName)
        {
            AudioFileInformation info = new AudioFileInformation();
            try
            {
                // The file-name title is set before reading the tag, so if tag reading throws, the
                // partly filled info is still returned.
                info.Title = Path.GetFileNameWithoutExtension(fileName);

                ID3Tag tag = ID3Tag.FromMP3File(fileName);
                // Only a non-empty tag title replaces the file-name default; album and artist are
                // copied from the tag as they are.
                if(!string.IsNullOrEmpty(tag.Title))
                {
                    info.Title = tag.Title;
                }
                info.Album = tag.Album;
                info.Artist = tag.Artist;
            }
            catch { }

            return info;
        }

        public string GetPlayableAudioFileName(string fileName)
        {
            return GetPlayableMP3FileName(fileName);
        }

        public void ReleaseResources()
        {
            DeleteTmpMp3File();
        }


        /// <summary>
        /// Tempディレクトリに残されたTmpMp3ファイルを削除する
        /// </summary>
        public static void DeleteTmpMp3File()
        {
            try
            {
                // The temp file lives in the system temp directory; any failure while deleting it
                // is ignored.
                var tmpMp3 = Path.Combine(Path.GetTempPath(), TmpMp3FileName);
                if (File.Exists(tmpMp3))
                {
                    File.Delete(tmpMp3);
                }
            }
            catch { }
        }

        /// <summary>
        /// 再生可能なMP3ファイル名を取得する
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetPlayableMP3FileName(string fileName)
        {
            var inputFileName = fileName;
            bool isHaveID3v2 = false;
            using (FileStream fs = new FileStream(inputFileName, FileMode.Open, FileAccess.Read))
            {
                long length = 0;

                byte[] inID3v1 = new byte[3];
                byte[] inID3v2 = new byte[10];
                length = fs.Length;

                // An ID3v1 tag fills the last 128 bytes and begins with "TAG"; a file shorter than
                // 128 bytes makes this seek throw.
                fs.Seek(-128, SeekOrigin.End);
                fs.Read(inID3v1, 0, inID3v1.Length);
                if (inID3v1[0] == 'T' && inID3v1[1] == 'A' && inID3v1[2] == 'G')
                {
                    length -= 128; // 末尾の128byteを解凍対象外にする
                }

                fs.Seek(0, SeekOrigin.Begin);
                fs.Read(inID3v2, 0, inID3v2.Length);
                if (inID3v2[0] == 'I' && inID3v2[1] == 'D' && inID3v2[2] == '3')
                {
                    // The ID3v2 size is stored in four bytes of 7 bits each, hence the multipliers
                    // 2^21, 2^14, 2^7 and 1; e.g. bytes 00 00 02 01 give 2*128+1 = 257 tag bytes
                    // after the 10-byte header.
                    int size = inID3v2[6] * 0x200000 + inID3v2[7] * 0x4000 + inID3v2[8] * 0x80 + inID3v2[9];
                    // After the 10-byte header has been read the position is 10, so skipping size
                    // bytes lands on the first audio byte.
                    fs.Seek(size, SeekOrigin.Current);

                    length -= (10 + size); // 先頭の(10 + id3v2.size)byteを解凍対象外にする
                    isHaveID3v2 = true;
                }
                else
                {
                    fs.Seek(0, SeekOrigin.Begin);
                }

                // Only files with an ID3v2 tag are copied; a file with just an ID3v1 tag or none
                // is played from its original path, trailing tag included.
                if (isHaveID3v2 && length > 0)
                {
                    byte[] mp3rawdata = new byte[length];
                    // Seeking by 0 from Current leaves the position at the first audio byte found
                    // above.
                    fs.Seek(0, SeekOrigin.Current);

                    fs.Read(mp3rawdata, 0, mp3rawdata.Length);

                    var tempPath = Path.Combine(Path.GetTempPath(), TmpMp3FileName);                    
                    using (FileStream fs2 = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                    {
                        fs2.Write(mp3rawdata, 0, mp3rawdata.Length);
                    }
                    // Callers receive the shared temp path, which the next call overwrites and
                    // DeleteTmpMp3File removes.
                    inputFileName = tempPath;

                }
                else
                {
                    inputFileName = fileName;
                }
            }
            return inputFileName;
        }

        public void ShowSettingDialog(IWin32Window parent)
        {
        }

        public bool IsHaveSettingDialog
        {
            get { return false; }
        }
    }
}
