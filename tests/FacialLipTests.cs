/*
 * Checks lip entries typed as romaji keys. Each key goes to EnterKey, which reports when a kana is
 * complete, and the result keeps its text, vowel and timing through binary, text and Clone copies.
 * Partial input, back keys, a final n and the small tsu are covered too. The language setting is
 * global, so tests that switch it share a collection and put it back afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lanrovia.Common.Model;
using Lanrovia.Common.UI;
using Xunit;

namespace Lanrovia.Common.Tests.Settings
{
    [Collection("Settings globals")]
    public class FacialLipTests
    {
        static bool[] Type(CmLip lip, string keys)
        {
            // Letters are cast to Keys by their upper-case code, which is how the Keys enum
            // numbers A to Z.
            return keys.Select(c => lip.EnterKey((Keys)char.ToUpper(c))).ToArray();
        }

        static T InEnglish<T>(Func<T> get)
        {
            string saved = LanroviaUIResourceManager.CurrentLanguage;
            try
            {
                LanroviaUIResourceManager.CurrentLanguage = LanroviaUIResourceManager.LanguageKey_English;
                return get();
            }
            finally
            {
                // The language is restored in finally, so a failing get does not leave English set
                // for other tests.
                LanroviaUIResourceManager.CurrentLanguage = saved;
            }
        }

        [Fact]
        public void TypedLipKeepsItsTextThroughCopiesBinaryAndText()
        {
            var lip = new CmLip { StartTime = 1.5, Duration = 0.25 };
            // Only the last key completes し.
            Assert.Equal(new[] { false, false, true }, Type(lip, "shi"));
            Assert.Equal("し", lip.ViewText);

            var ms = new MemoryStream();
            lip.WriteToBinary(new BinaryWriter(ms));
            var loaded = new CmLip();
            var br = new BinaryReader(new MemoryStream(ms.ToArray()));
            loaded.ReadFromBinary(br);
            // The binary reader must consume exactly what was written.
            Assert.Equal(br.BaseStream.Length, br.BaseStream.Position);
            var sw = new StringWriter();
            lip.Write(sw);
            var reader = new StringReader(sw.ToString());
            // Write starts with the begin tag, and Read is then given the reader positioned after
            // it.
            Assert.Equal(CmLip.BeginTag, reader.ReadLine());
            var fromText = new CmLip();
            fromText.Read(reader);
            var clone = lip.Clone();

            foreach (var l in new[] { loaded, fromText, clone })
            {
                // EndTime is StartTime plus Duration: 1.5 + 0.25 = 1.75.
                Assert.Equal(("し", 1.5, 1.75, CmVowel.I), (l.Text, l.StartTime, l.EndTime, l.Vowel));
            }
            // In English the view text shows the romaji instead of the kana.
            Assert.Equal(new[] { "shi", "shi", "shi" }, InEnglish(() => new[] { lip.ViewText, loaded.ViewText, clone.ViewText }));
        }

        [Theory]
        [InlineData("ka", "か", CmVowel.A, "LightPink")]
        [InlineData("shi", "し", CmVowel.I, "LightYellow")]
        [InlineData("kyu", "きゅ", CmVowel.U, "LightBlue")]
        [InlineData("fe", "ふぇ", CmVowel.E, "LightGreen")]
        [InlineData("vo", "ヴぉ", CmVowel.O, "LightCoral")]
        [InlineData("nn", "ん", CmVowel.N, "LightGray")]
        [InlineData("xtu", "っ", CmVowel._, "White")]
        public void RomajiKeysBecomeKanaWithVowelAndColour(string keys, string kana, CmVowel vowel, string colour)
        {
            var lip = new CmLip();
            bool[] done = Type(lip, keys);
            // Exactly one key completes a kana, and it is the last one.
            Assert.Equal(new[] { true }, done.Where(d => d));
            Assert.True(done.Last());
            Assert.Equal((kana, vowel, Color.FromName(colour)), (lip.Text, lip.Vowel, lip.LipColor));
        }

        [Fact]
        public void PartialKeysBackKeyNAndSmallTsu()
        {
            var lip = new CmLip();
            Assert.True(lip.IsEmpty);
            Type(lip, "n");
            Assert.Equal(("n", false), (lip.ViewText, lip.IsEmpty));
            // IsNEntered reports true for a following k, which closes ん, but false for a, which
            // would continue the syllable.
            Assert.Equal((true, false), (lip.IsNEntered(Keys.K), lip.IsNEntered(Keys.A)));
            lip.BackKey();
            Assert.True(lip.IsEmpty);

            Type(lip, "t");
            // A second t counts as a small tsu and k does not, and a pending t is not a pending n.
            Assert.Equal((true, false, false), (lip.IsSmallTsuEntered(Keys.T), lip.IsSmallTsuEntered(Keys.K), lip.IsNEntered(Keys.K)));
            lip.SetSmallTsu();
            // SetSmallTsu turns the pending t into っ and clears the entered keys.
            Assert.Equal(("っ", CmVowel._, ""), (lip.Text, lip.Vowel, lip.GetEnteredKeyString()));

            Type(lip, "k");
            // The next key starts new input and replaces っ.
            Assert.Equal(("", "k"), (lip.Text, lip.ViewText));
            Assert.False(lip.IsSmallTsuEntered(Keys.A));
            Type(lip, "o");
            // BackKey after a completed kana empties the lip and resets its vowel.
            lip.BackKey();
            Assert.True(lip.IsEmpty);
            Assert.Equal(CmVowel._, lip.Vowel);
        }
    }
}
