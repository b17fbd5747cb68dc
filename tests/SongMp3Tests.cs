/*
 * Checks the MP3 path: decoding to 16-bit PCM, reading ID3 tags in versions 1, 2.2, 2.3 and 2.4,
 * and falling back to the file name for song information. It also checks that tags are cut into a
 * temporary playable copy, and covers the extension-keyed decoder registry. Tag files are built
 * byte by byte in temp folders, and the shared AudioDecoderManager is left as the tests found it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Lanrovia.Common.Song;
using Xunit;

namespace Lanrovia.Common.Tests.Data
{
    public class SongMp3Tests
    {
        [Fact]
        public void RegisteredMp3DecoderDecodesTo16BitPcmAtTheAskedRateAndChannels()
        {
            DataTestSupport.RegisterMp3Decoder();
            // The upper-case extension still finds the decoder.
            var decoder = AudioDecoderManager.Manager.GetDecoder(".MP3");
            var file = DataTestSupport.DataFile("song.mp3");

            // The arguments are file, channel count, sample rate and bits per sample.
            var mono = decoder.Decode(file, 1, 44100, 16);
            var stereo = decoder.Decode(file, 2, 22050, 16);

            // Mono 16-bit is two bytes per sample, so Length / 2 is the sample count, allowed up
            // to 20% over one second.
            Assert.InRange(mono.Length / 2, 44100, 44100 * 6 / 5); // a second of sound
            // Stereo at half the rate has four bytes per frame and should give half mono's sample
            // count, ±1.
            Assert.InRange(stereo.Length / 4, mono.Length / 4 - 1, mono.Length / 4 + 1);
            var peak = Enumerable.Range(0, mono.Length / 2).Max(i => Math.Abs((int)BitConverter.ToInt16(mono, i * 2)));
            Assert.InRange(peak, 4000, 16000); // the encoded sine's amplitude is 8000
            // The .wav path beside the data file gives null.
            Assert.Null(decoder.Decode(Path.ChangeExtension(file, ".wav"), 1, 44100, 16));
            var dir = DataTestSupport.NewTempDir();
            // 300 zero bytes are no MP3, so decoding gives null.
            File.WriteAllBytes(Path.Combine(dir, "broken.mp3"), new byte[300]);
            Assert.Null(decoder.Decode(Path.Combine(dir, "broken.mp3"), 1, 44100, 16));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void InformationComesFromId3TagsElseTheFileName()
        {
            var decoder = new Mp3AudioDecoder();
            var dir = DataTestSupport.NewTempDir();
            var plain = Path.Combine(dir, "plain tune.mp3");
            File.WriteAllBytes(plain, new byte[300]);

            var infos = new[] { DataTestSupport.DataFile("song.mp3"), DataTestSupport.DataFile("v1.mp3"), plain }.Select(decoder.LoadInformation);

            // Without tags, the title is the file name without its extension, and artist and album
            // are empty.
            Assert.Equal(new[] { ("Test Song", "Lanrovia Tester", "Test Album"), ("V1 Title", "V1 Artist", "V1 Album"), ("plain tune", "", "") },
                infos.Select(i => (i.Title, i.Artist, i.Album)));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Id3TagIsReadFromVersion1OrVersion2ElseNull()
        {
            var dir = DataTestSupport.NewTempDir();
            File.WriteAllBytes(Path.Combine(dir, "none.mp3"), new byte[300]);
            File.WriteAllBytes(Path.Combine(dir, "short.mp3"), new byte[10]);
            var frames = Frame("COMM", new byte[300]).Concat(Frame("TIT2", Text("Long Comment Song"))).Concat(Frame("TPE1", Text("Long Artist"))).ToArray();
            // The header bytes are "ID3", version 3, revision 0, flags 0, and two zero size bytes.
            // The last two size bytes use 7 bits each: the 360 frame bytes become 2 and 104, so
            // the tag runs past the 300-byte COMM frame.
            File.WriteAllBytes(Path.Combine(dir, "long.mp3"), Encoding.ASCII.GetBytes("ID3\x03\0\0\0\0").Concat(new[] { (byte)(frames.Length >> 7), (byte)(frames.Length & 127) }).Concat(frames).Concat(new byte[200]).ToArray());

            var v1 = ID3Tag.FromMP3File(DataTestSupport.DataFile("v1.mp3"));
            var v2 = ID3Tag.FromMP3File(DataTestSupport.DataFile("song.mp3"));

            Assert.Equal(("ID3v1", "V1 Title", "V1 Artist", "V1 Album"), (v1.Format, v1.Title, v1.Artist, v1.Album));
            Assert.Equal(("ID3v2.3", "Test Song", "Lanrovia Tester", "Test Album"), (v2.Format, v2.Title, v2.Artist, v2.Album));
            var longTag = ID3Tag.FromMP3File(Path.Combine(dir, "long.mp3"));
            Assert.Equal(("Long Comment Song", "Long Artist"), (longTag.Title, longTag.Artist));
            Assert.Null(ID3Tag.FromMP3File(Path.Combine(dir, "none.mp3")));
            // 300 zero bytes hold no tag, and 10 bytes are too short for one, so both give null.
            Assert.Null(ID3Tag.FromMP3File(Path.Combine(dir, "short.mp3")));

            // Version 1 fields filled to the end of the block, a version 2.2 picture frame of 300
            // bytes, and a version 2.4 title in UTF-8.
            File.WriteAllBytes(Path.Combine(dir, "full.mp3"), new byte[50].Concat(Encoding.ASCII.GetBytes("TAG" + new string('T', 30) + new string('A', 30) + new string('B', 30) + "2024" + new string('C', 30) + "\x0C")).ToArray());
            // The block is 3 + 30 + 30 + 30 + 4 + 30 + 1 = 128 bytes; an album filling all 30
            // bytes with no terminator is read whole.
            Assert.Equal(new string('B', 30), ID3Tag.FromMP3File(Path.Combine(dir, "full.mp3")).Album);
            // Version 2.2 frames have three-letter ids and three-byte big-endian sizes, made by
            // dropping the top byte of the reversed int.
            var frames22 = new[] { ("PIC", new byte[300]), ("TT2", Text("Picture Song")) }.SelectMany(f => Encoding.ASCII.GetBytes(f.Item1).Concat(BitConverter.GetBytes(f.Item2.Length).Reverse().Skip(1)).Concat(f.Item2)).ToArray();
            File.WriteAllBytes(Path.Combine(dir, "v22.mp3"), Encoding.ASCII.GetBytes("ID3\x02\0\0\0\0").Concat(new[] { (byte)(frames22.Length >> 7), (byte)(frames22.Length & 127) }).Concat(frames22).ToArray());
            // The title is found after skipping the 300-byte PIC frame.
            Assert.Equal("Picture Song", ID3Tag.FromMP3File(Path.Combine(dir, "v22.mp3")).Title);
            // Encoding byte 3 means UTF-8 in ID3v2.4.
            var frames24 = Frame("TIT2", new byte[] { 3 }.Concat(Encoding.UTF8.GetBytes("Grüße")).ToArray());
            // A nine-byte prefix plus one size byte makes the ten-byte header. The 8-byte frame
            // size is below 128, so its plain and 7-bit forms are the same.
            File.WriteAllBytes(Path.Combine(dir, "v24.mp3"), Encoding.ASCII.GetBytes("ID3\x04\0\0\0\0\0").Concat(new[] { (byte)frames24.Length }).Concat(frames24).Concat(new byte[200]).ToArray());
            Assert.Equal("Grüße", ID3Tag.FromMP3File(Path.Combine(dir, "v24.mp3")).Title);
            Directory.Delete(dir, true);
        }

        // An ID3v2.3 frame: its id, its size as a plain big-endian number, two flag bytes and the data.
        private static byte[] Frame(string id, byte[] data) => Encoding.ASCII.GetBytes(id).Concat(BitConverter.GetBytes(data.Length).Reverse()).Concat(new byte[2]).Concat(data).ToArray();

        /// <summary>
        /// A text frame body: encoding byte 0 (ISO-8859-1), then the ASCII text.
        /// </summary>
        private static byte[] Text(string text) => new byte[1].Concat(Encoding.ASCII.GetBytes(text)).ToArray();

        [Fact]
        public void PlayableMp3FileHasItsTagsCutOff()
        {
            var dir = DataTestSupport.NewTempDir();
            var song = File.ReadAllBytes(DataTestSupport.DataFile("song.mp3"));
            var v1 = DataTestSupport.DataFile("v1.mp3");
            var both = Path.Combine(dir, "both.mp3");
            // The song, including its version 2 tag, is followed by the last 128 bytes of v1.mp3,
            // its version 1 tag.
            File.WriteAllBytes(both, song.Concat(File.ReadAllBytes(v1).Skip((int)new FileInfo(v1).Length - 128)).ToArray());
            // The tag ends after the 10-byte header plus a size built from bytes 8 and 9, 7 bits
            // each.
            int tagEnd = 10 + (song[8] << 7) + song[9];

            var playable = Mp3AudioDecoder.GetPlayableMP3FileName(both);

            Assert.Equal(Path.Combine(Path.GetTempPath(), Mp3AudioDecoder.TmpMp3FileName), playable);
            // The temp copy has both the leading version 2 tag and the trailing 128-byte version 1
            // tag removed.
            Assert.Equal(song.Skip(tagEnd), File.ReadAllBytes(playable));
            // v1.mp3 comes back as its own path.
            Assert.Equal(v1, Mp3AudioDecoder.GetPlayableMP3FileName(v1));
            Mp3AudioDecoder.DeleteTmpMp3File();
            Assert.False(File.Exists(playable));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DecoderRegistryListsAndReplacesDecodersByLowerCaseExtension()
        {
            var manager = AudioDecoderManager.Manager;
            var first = new Mp3AudioDecoder();
            var second = new Mp3AudioDecoder();

            // The unusual extension keeps this test clear of real decoders in the shared registry,
            // which stores keys in lower case.
            manager.RegisterAudioDecoder(".Tst5", first);
            Assert.Contains(".tst5", manager.GetSupportedAudioFileExtensions());
            Assert.True(manager.IsSupportedAudioFile(".TST5"));
            // Registering under the same extension in another case replaces the first decoder.
            manager.RegisterAudioDecoder(".tst5", second);
            Assert.Same(second, manager.GetDecoder(".tSt5"));
            // Unregistering in any case removes the entry, leaving the registry as the test found
            // it.
            manager.UnRegisterAudioDecoder(".TST5");

            Assert.False(manager.IsSupportedAudioFile(".tst5"));
            Assert.Null(manager.GetDecoder(".tst5"));
        }
    }
}
