/*
 * Holds one timed mouth-shape entry whose kana text is built from romaji keystrokes and reduced to
 * a vowel. Keys collect in a per-instance buffer. EnterKey lowercases that buffer into a string
 * and looks it up in a static romaji-to-kana table; on a match it stores the kana and the romaji
 * and empties the buffer. Vowel reads the last kana through a second static table, and LipColor
 * builds on Vowel. IsNEntered, IsSmallTsuEntered and SetSmallTsu let a caller turn a lone "n" or a
 * doubled consonant into kana. WriteToBinary and ReadFromBinary share one fixed field order.
 */
using Torsavia.UI;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ModelWriter = Lanrovia.Common.CommonFormats.ModelWriter;

namespace Lanrovia.Common.Model
{
    /// <summary>
    /// 口型のデータです
    /// </summary>
	public class CmLip : AbstractCopyableObject<CmLip>, CmISelectable
	{
        /// <summary>
        /// 再生開始時刻[秒]
        /// </summary>
        public double StartTime;

        /// <summary>
        /// 再生終了時刻[秒]
        /// </summary>
        public double EndTime { get { return StartTime + Duration; } }

        /// <summary>
        /// 再生期間[秒]
        /// </summary>
        public double Duration;

        public double beatTime;

        /// <summary>
        /// 口型のタグ開始文字
        /// </summary>
        public const string BeginTag = "begin_cslip";

        /// <summary>
        /// 口型のタグ終了文字
        /// </summary>
        public const string EndTag = "end_cslip";

        /// <summary>
        /// かな文字から母音への対応Dictionary
        /// </summary>
        private static Dictionary<string, CmVowel> vowelDictionary = new Dictionary<string, CmVowel>();

        /// <summary>
        /// ローマ字からかな文字への対応Dictionary
        /// </summary>
        private static Dictionary<string, string> keyEnterDictionary = new Dictionary<string, string>();

        /// <summary>
        /// 子音のキー
        /// </summary>
        private static HashSet<Keys> consonantKeySet = new HashSet<Keys>();

        private static Dictionary<string, string> romanizedJapanese = new Dictionary<string, string>();

        /// <summary>
        /// ローマ字からかな文字への対応Dictionary
        /// </summary>
        public static Dictionary<string, string> KeyEnterDictionary
        {
            // Returns the shared static table itself rather than a copy, so an entry added or
            // removed through it changes lookups for every CmLip.
            get { return keyEnterDictionary; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
		static CmLip()
		{

            // Dictionary.Add throws on a duplicate key. All three tables are filled inside one
            // try, so such a throw would skip every later Add and leave the tables partly filled,
            // while the catch keeps the type initializer from failing.
            try {
                // Keys are single kana characters because Vowel looks up only the last character
                // of Text. Small kana such as ゃ and ぁ are listed so that compound syllables
                // resolve by their final character.
                vowelDictionary.Add("あ", CmVowel.A);
                vowelDictionary.Add("か", CmVowel.A);
                vowelDictionary.Add("さ", CmVowel.A);
                vowelDictionary.Add("た", CmVowel.A);
                vowelDictionary.Add("な", CmVowel.A);
                vowelDictionary.Add("は", CmVowel.A);
                vowelDictionary.Add("ま", CmVowel.A);
                vowelDictionary.Add("や", CmVowel.A);
                vowelDictionary.Add("ら", CmVowel.A);
                vowelDictionary.Add("わ", CmVowel.A);
                vowelDictionary.Add("が", CmVowel.A);
                vowelDictionary.Add("ざ", CmVowel.A);
                vowelDictionary.Add("だ", CmVowel.A);
                vowelDictionary.Add("ば", CmVowel.A);
                vowelDictionary.Add("ぱ", CmVowel.A);
                vowelDictionary.Add("ゃ", CmVowel.A);
                vowelDictionary.Add("ぁ", CmVowel.A);
                vowelDictionary.Add("ゎ", CmVowel.A);
                vowelDictionary.Add("ヵ", CmVowel.A);

                vowelDictionary.Add("い", CmVowel.I);
                vowelDictionary.Add("き", CmVowel.I);
                vowelDictionary.Add("し", CmVowel.I);
                vowelDictionary.Add("ち", CmVowel.I);
                vowelDictionary.Add("に", CmVowel.I);
                vowelDictionary.Add("ひ", CmVowel.I);
                vowelDictionary.Add("み", CmVowel.I);
                vowelDictionary.Add("り", CmVowel.I);
                vowelDictionary.Add("ぎ", CmVowel.I);
                vowelDictionary.Add("じ", CmVowel.I);
                vowelDictionary.Add("ぢ", CmVowel.I);
                vowelDictionary.Add("び", CmVowel.I);
                vowelDictionary.Add("ぴ", CmVowel.I);
                vowelDictionary.Add("ぃ", CmVowel.I);
                vowelDictionary.Add("ゐ", CmVowel.I);

                vowelDictionary.Add("う", CmVowel.U);
                vowelDictionary.Add("く", CmVowel.U);
                vowelDictionary.Add("す", CmVowel.U);
                vowelDictionary.Add("つ", CmVowel.U);
                vowelDictionary.Add("ぬ", CmVowel.U);
                vowelDictionary.Add("ふ", CmVowel.U);
                vowelDictionary.Add("む", CmVowel.U);
                vowelDictionary.Add("ゆ", CmVowel.U);
                vowelDictionary.Add("る", CmVowel.U);
                vowelDictionary.Add("ぐ", CmVowel.U);
                vowelDictionary.Add("ず", CmVowel.U);
                vowelDictionary.Add("づ", CmVowel.U);
                vowelDictionary.Add("ぶ", CmVowel.U);
                vowelDictionary.Add("ぷ", CmVowel.U);
                vowelDictionary.Add("ゅ", CmVowel.U);
                vowelDictionary.Add("ぅ", CmVowel.U);
                vowelDictionary.Add("ヴ", CmVowel.U);

                vowelDictionary.Add("え", CmVowel.E);
                vowelDictionary.Add("け", CmVowel.E);
                vowelDictionary.Add("せ", CmVowel.E);
                vowelDictionary.Add("て", CmVowel.E);
                vowelDictionary.Add("ね", CmVowel.E);
                vowelDictionary.Add("へ", CmVowel.E);
                vowelDictionary.Add("め", CmVowel.E);
                vowelDictionary.Add("れ", CmVowel.E);
                vowelDictionary.Add("げ", CmVowel.E);
                vowelDictionary.Add("ぜ", CmVowel.E);
                vowelDictionary.Add("で", CmVowel.E);
                vowelDictionary.Add("べ", CmVowel.E);
                vowelDictionary.Add("ぺ", CmVowel.E);
                vowelDictionary.Add("ぇ", CmVowel.E);
                vowelDictionary.Add("ゑ", CmVowel.E);
                vowelDictionary.Add("ヶ", CmVowel.E);

                vowelDictionary.Add("お", CmVowel.O);
                vowelDictionary.Add("こ", CmVowel.O);
                vowelDictionary.Add("そ", CmVowel.O);
                vowelDictionary.Add("と", CmVowel.O);
                vowelDictionary.Add("の", CmVowel.O);
                vowelDictionary.Add("ほ", CmVowel.O);
                vowelDictionary.Add("も", CmVowel.O);
                vowelDictionary.Add("よ", CmVowel.O);
                vowelDictionary.Add("ろ", CmVowel.O);
                vowelDictionary.Add("を", CmVowel.O);
                vowelDictionary.Add("ご", CmVowel.O);
                vowelDictionary.Add("ぞ", CmVowel.O);
                vowelDictionary.Add("ど", CmVowel.O);
                vowelDictionary.Add("ぼ", CmVowel.O);
                vowelDictionary.Add("ぽ", CmVowel.O);
                vowelDictionary.Add("ょ", CmVowel.O);
                vowelDictionary.Add("ぉ", CmVowel.O);
                // ん gets its own N value, while っ maps to _, the value Vowel also returns for
                // empty or unlisted text, which LipColor shows as white.
                vowelDictionary.Add("ん", CmVowel.N);
                vowelDictionary.Add("っ", CmVowel._);



                // Keys are lowercase to match GetEnteredKeyString, which lowercases the key names;
                // a value may be one kana or two.
                keyEnterDictionary.Add("a", "あ");
                keyEnterDictionary.Add("i", "い");
                keyEnterDictionary.Add("u", "う");
                keyEnterDictionary.Add("e", "え");
                keyEnterDictionary.Add("o", "お");

                keyEnterDictionary.Add("ka", "か");
                keyEnterDictionary.Add("ki", "き");
                keyEnterDictionary.Add("ku", "く");
                keyEnterDictionary.Add("ke", "け");
                keyEnterDictionary.Add("ko", "こ");

                keyEnterDictionary.Add("sa", "さ");
                keyEnterDictionary.Add("si", "し");
                keyEnterDictionary.Add("su", "す");
                keyEnterDictionary.Add("se", "せ");
                keyEnterDictionary.Add("so", "そ");

                keyEnterDictionary.Add("ta", "た");
                keyEnterDictionary.Add("ti", "ち");
                keyEnterDictionary.Add("tu", "つ");
                keyEnterDictionary.Add("te", "て");
                keyEnterDictionary.Add("to", "と");

                // Several spellings share one kana: "ti" and "chi" both give ち, and "tu" and "tsu"
                // both give つ.
                keyEnterDictionary.Add("chi", "ち");
                keyEnterDictionary.Add("tsu", "つ");

                keyEnterDictionary.Add("na", "な");
                keyEnterDictionary.Add("ni", "に");
                keyEnterDictionary.Add("nu", "ぬ");
                keyEnterDictionary.Add("ne", "ね");
                keyEnterDictionary.Add("no", "の");

                keyEnterDictionary.Add("ha", "は");
                keyEnterDictionary.Add("hi", "ひ");
                keyEnterDictionary.Add("hu", "ふ");
                keyEnterDictionary.Add("he", "へ");
                keyEnterDictionary.Add("ho", "ほ");
                keyEnterDictionary.Add("fu", "ふ");

                keyEnterDictionary.Add("ma", "ま");
                keyEnterDictionary.Add("mi", "み");
                keyEnterDictionary.Add("mu", "む");
                keyEnterDictionary.Add("me", "め");
                keyEnterDictionary.Add("mo", "も");

                keyEnterDictionary.Add("ya", "や");
                keyEnterDictionary.Add("yu", "ゆ");
                keyEnterDictionary.Add("yo", "よ");

                keyEnterDictionary.Add("ra", "ら");
                keyEnterDictionary.Add("ri", "り");
                keyEnterDictionary.Add("ru", "る");
                keyEnterDictionary.Add("re", "れ");
                keyEnterDictionary.Add("ro", "ろ");

                keyEnterDictionary.Add("wa", "わ");
                keyEnterDictionary.Add("wo", "を");

                // Only "nn" yields ん here; a single "n" followed by another consonant is detected
                // by IsNEntered instead, as "n" alone has no entry.
                keyEnterDictionary.Add("nn", "ん");

                keyEnterDictionary.Add("wyi", "ゐ");
                keyEnterDictionary.Add("wye", "ゑ");


                keyEnterDictionary.Add("ga", "が");
                keyEnterDictionary.Add("gi", "ぎ");
                keyEnterDictionary.Add("gu", "ぐ");
                keyEnterDictionary.Add("ge", "げ");
                keyEnterDictionary.Add("go", "ご");

                keyEnterDictionary.Add("za", "ざ");
                keyEnterDictionary.Add("zi", "じ");
                keyEnterDictionary.Add("zu", "ず");
                keyEnterDictionary.Add("ze", "ぜ");
                keyEnterDictionary.Add("zo", "ぞ");


                keyEnterDictionary.Add("da", "だ");
                keyEnterDictionary.Add("di", "ぢ");
                keyEnterDictionary.Add("du", "づ");
                keyEnterDictionary.Add("de", "で");
                keyEnterDictionary.Add("do", "ど");

                keyEnterDictionary.Add("ba", "ば");
                keyEnterDictionary.Add("bi", "び");
                keyEnterDictionary.Add("bu", "ぶ");
                keyEnterDictionary.Add("be", "べ");
                keyEnterDictionary.Add("bo", "ぼ");

                keyEnterDictionary.Add("pa", "ぱ");
                keyEnterDictionary.Add("pi", "ぴ");
                keyEnterDictionary.Add("pu", "ぷ");
                keyEnterDictionary.Add("pe", "ぺ");
                keyEnterDictionary.Add("po", "ぽ");


                // Compound entries give two characters and Vowel then uses the second, so "kya"
                // gives きゃ, whose final ゃ maps to A.
                keyEnterDictionary.Add("kya", "きゃ");
                keyEnterDictionary.Add("kyu", "きゅ");
                keyEnterDictionary.Add("kyo", "きょ");

                keyEnterDictionary.Add("sya", "しゃ");
                keyEnterDictionary.Add("syu", "しゅ");
                keyEnterDictionary.Add("sye", "しぇ");
                keyEnterDictionary.Add("syo", "しょ");

                keyEnterDictionary.Add("sha", "しゃ");
                keyEnterDictionary.Add("shi", "し");
                keyEnterDictionary.Add("shu", "しゅ");
                keyEnterDictionary.Add("she", "しぇ");
                keyEnterDictionary.Add("sho", "しょ");

                keyEnterDictionary.Add("tya", "ちゃ");
                keyEnterDictionary.Add("tyu", "ちゅ");
                keyEnterDictionary.Add("tyo", "ちょ");

                keyEnterDictionary.Add("cha", "ちゃ");
                keyEnterDictionary.Add("chu", "ちゅ");
                keyEnterDictionary.Add("cho", "ちょ");


                keyEnterDictionary.Add("nya", "にゃ");
                keyEnterDictionary.Add("nyu", "にゅ");
                keyEnterDictionary.Add("nyo", "にょ");

                keyEnterDictionary.Add("hya", "ひゃ");
                keyEnterDictionary.Add("hyu", "ひゅ");
                keyEnterDictionary.Add("hyo", "ひょ");

                keyEnterDictionary.Add("mya", "みゃ");
                keyEnterDictionary.Add("myu", "みゅ");
                keyEnterDictionary.Add("myo", "みょ");

                keyEnterDictionary.Add("rya", "りゃ");
                keyEnterDictionary.Add("ryu", "りゅ");
                keyEnterDictionary.Add("ryo", "りょ");

                keyEnterDictionary.Add("gya", "ぎゃ");
                keyEnterDictionary.Add("gyu", "ぎゅ");
                keyEnterDictionary.Add("gyo", "ぎょ");

                keyEnterDictionary.Add("ja", "じゃ");
                keyEnterDictionary.Add("ji", "じ");
                keyEnterDictionary.Add("ju", "じゅ");
                keyEnterDictionary.Add("je", "じぇ");
                keyEnterDictionary.Add("jo", "じょ");

                keyEnterDictionary.Add("zya", "じゃ");
                keyEnterDictionary.Add("zyu", "じゅ");
                keyEnterDictionary.Add("zye", "じぇ");
                keyEnterDictionary.Add("zyo", "じょ");

                keyEnterDictionary.Add("dya", "ぢゃ");
                keyEnterDictionary.Add("dyu", "ぢゅ");
                keyEnterDictionary.Add("dyo", "ぢょ");

                keyEnterDictionary.Add("tye", "ちぇ");
                keyEnterDictionary.Add("che", "ちぇ");
                keyEnterDictionary.Add("dye", "ぢぇ");

                keyEnterDictionary.Add("bya", "びゃ");
                keyEnterDictionary.Add("byu", "びゅ");
                keyEnterDictionary.Add("byo", "びょ");

                keyEnterDictionary.Add("pya", "ぴゃ");
                keyEnterDictionary.Add("pyu", "ぴゅ");
                keyEnterDictionary.Add("pyo", "ぴょ");


                keyEnterDictionary.Add("tsa", "つぁ");
                keyEnterDictionary.Add("tse", "つぇ");
                keyEnterDictionary.Add("tso", "つぉ");

                keyEnterDictionary.Add("thi", "てぃ");
                keyEnterDictionary.Add("dhi", "でぃ");
                keyEnterDictionary.Add("dhu", "でゅ");

                keyEnterDictionary.Add("fa", "ふぁ");
                keyEnterDictionary.Add("fi", "ふぃ");
                keyEnterDictionary.Add("fe", "ふぇ");
                keyEnterDictionary.Add("fo", "ふぉ");

                // The x prefix gives a small kana on its own, such as "xtu" or "xtsu" for っ, which
                // is also what SetSmallTsu writes.
                keyEnterDictionary.Add("xa", "ぁ");
                keyEnterDictionary.Add("xi", "ぃ");
                keyEnterDictionary.Add("xu", "ぅ");
                keyEnterDictionary.Add("xe", "ぇ");
                keyEnterDictionary.Add("xo", "ぉ");

                keyEnterDictionary.Add("xka", "ヵ");
                keyEnterDictionary.Add("xke", "ヶ");
                keyEnterDictionary.Add("xtu", "っ");

                keyEnterDictionary.Add("xya", "ゃ");
                keyEnterDictionary.Add("xyu", "ゅ");
                keyEnterDictionary.Add("xyo", "ょ");
                keyEnterDictionary.Add("xwa", "ゎ");


                keyEnterDictionary.Add("ye", "いぇ");

                keyEnterDictionary.Add("whi", "うぃ");
                keyEnterDictionary.Add("wi", "うぃ");
                keyEnterDictionary.Add("whe", "うぇ");
                keyEnterDictionary.Add("we", "うぇ");
                keyEnterDictionary.Add("who", "うぉ");

                keyEnterDictionary.Add("va", "ヴぁ");
                keyEnterDictionary.Add("vi", "ヴぃ");
                keyEnterDictionary.Add("vu", "ヴ");
                keyEnterDictionary.Add("ve", "ヴぇ");
                keyEnterDictionary.Add("vo", "ヴぉ");
                keyEnterDictionary.Add("vyu", "ヴゅ");

                keyEnterDictionary.Add("kwa", "くぁ");//くわ
                keyEnterDictionary.Add("qa", "くぁ");//くわ
                keyEnterDictionary.Add("kwi", "くぃ");
                keyEnterDictionary.Add("qi", "くぃ");
                keyEnterDictionary.Add("kwe", "くぇ");
                keyEnterDictionary.Add("qe", "くぇ");
                keyEnterDictionary.Add("kwo", "くぉ");
                keyEnterDictionary.Add("qo", "くぉ");

                keyEnterDictionary.Add("gwa", "ぐぁ");

                keyEnterDictionary.Add("jya", "じゃ");
                keyEnterDictionary.Add("jyu", "じゅ");
                keyEnterDictionary.Add("jyo", "じょ");

                keyEnterDictionary.Add("cya", "ちゃ");
                keyEnterDictionary.Add("cyu", "ちゅ");
                keyEnterDictionary.Add("cyo", "ちょ");

                keyEnterDictionary.Add("tsi", "つぃ");
                keyEnterDictionary.Add("thu", "てゅ");
                keyEnterDictionary.Add("twu", "とぅ");
                keyEnterDictionary.Add("dwu", "どぅ");

                keyEnterDictionary.Add("hwa", "ふぁ");
                keyEnterDictionary.Add("hwi", "ふぃ");
                keyEnterDictionary.Add("hwe", "ふぇ");
                keyEnterDictionary.Add("hwo", "ふぉ");
                keyEnterDictionary.Add("fyu", "ふゅ");
                keyEnterDictionary.Add("hwyu", "ふゅ");

                keyEnterDictionary.Add("xtsu", "っ");

                // Consonant keys used by IsNEntered and IsSmallTsuEntered. N and the vowel keys
                // are absent, so N followed by N never counts as a doubled consonant and can still
                // reach the "nn" entry through EnterKey.
                consonantKeySet.Add(Keys.K);
                consonantKeySet.Add(Keys.S);
                consonantKeySet.Add(Keys.T);
                consonantKeySet.Add(Keys.C);
                consonantKeySet.Add(Keys.H);
                consonantKeySet.Add(Keys.F);
                consonantKeySet.Add(Keys.M);
                consonantKeySet.Add(Keys.Y);
                consonantKeySet.Add(Keys.R);
                consonantKeySet.Add(Keys.W);

                consonantKeySet.Add(Keys.G);
                consonantKeySet.Add(Keys.Z);
                consonantKeySet.Add(Keys.J);
                consonantKeySet.Add(Keys.D);
                consonantKeySet.Add(Keys.B);
                consonantKeySet.Add(Keys.P);

                consonantKeySet.Add(Keys.X);
                consonantKeySet.Add(Keys.V);
            } catch (Exception ex) {
                // The exception message and stack trace go to a message box instead of being
                // rethrown.
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
            }



        }


        /// <summary>
        /// 言葉
        /// </summary>
        public string Text = "";

        /// <summary>
        /// Pending keystrokes that do not yet form a table entry; EnterKey caps it at 16 and clears
        /// it on each match.
        /// </summary>
        List<Keys> enteredKeys = new List<Keys>();

        /// <summary>
        /// Romaji string that produced the current Text, kept so ViewText can show it in a
        /// non-Japanese UI.
        /// </summary>
        string englishKeyText = "";

        /// <summary>
        /// ボイス
        /// </summary>
        public CmVowel Vowel
        {
            get
            {
                if (string.IsNullOrEmpty(Text))
                {
                    return CmVowel._;
                }
                else if (Text.Length == 1)
                {
                    // A single character is looked up directly; a character missing from the table
                    // falls through to the final return.
                    if (vowelDictionary.ContainsKey(Text))
                    {
                        return vowelDictionary[Text];
                    }
                }
                else if (Text.Length > 1)
                {
                    // For multi-character text only the final character counts: "しゃ" looks up ゃ
                    // and gives A, and "ヴぁ" looks up ぁ and gives A.
                    var lastCharacter = Text[Text.Length - 1].ToString();
                    if (vowelDictionary.ContainsKey(lastCharacter))
                    {
                        return vowelDictionary[lastCharacter];
                    }
                }
                // Characters absent from the table, such as the long-vowel mark ー or Latin text
                // assigned straight to Text, fall back to _.
                return CmVowel._;
            }
        }

        /// <summary>
        /// 口型に応じた色
        /// </summary>
        public Color LipColor
        {
            // The colour follows only the last kana, so か and きゃ both give LightPink.
            get
            {
                // White stays for _ and any value without a case below.
                Color color = Color.White;
                switch (Vowel)
                {
                    case CmVowel.A:
                        color = Color.LightPink;
                        break;
                    case CmVowel.I:
                        color = Color.LightYellow;
                        break;
                    case CmVowel.U:
                        color = Color.LightBlue;
                        break;
                    case CmVowel.E:
                        color = Color.LightGreen;
                        break;
                    case CmVowel.O:
                        color = Color.LightCoral;
                        break;
                    case CmVowel.N:
                        color = Color.LightGray;
                        break;
                }
                return color;
            }
        }

        /// <summary>
        /// Adds one key to the buffer and tries to complete a syllable; returns true only when the
        /// lowercased buffer matches a table entry.
        /// </summary>
        public bool EnterKey(Keys key)
        {
            // A completed syllable is dropped as soon as the next key arrives, so each CmLip holds
            // at most one syllable and typing restarts from an empty text.
            if (!string.IsNullOrEmpty(Text))
            {
                Text = "";
            }
            // Keys past the sixteenth are ignored, but the lookup below still runs. The cap also
            // keeps the count within the single byte that WriteToBinary writes for it.
            if (enteredKeys.Count < 16)
            {
                enteredKeys.Add(key);
            }

            // Example: K gives "k", which has no entry, so the method returns false and keeps K. A
            // then gives "ka", which matches, so Text becomes か.
            string enteredText = GetEnteredKeyString();
            if (keyEnterDictionary.ContainsKey(enteredText))
            {
                Text = keyEnterDictionary[enteredText];
                // The romaji is captured before Clear, since the buffer string would be empty
                // afterwards.
                englishKeyText = GetEnteredKeyString();
                enteredKeys.Clear();
                // True tells the caller a syllable finished and the buffer is empty again.
                return true;
            }
            // A prefix with no entry, such as "kq", stays buffered, and no longer key in the table
            // starts with it, so only BackKey shortens it.
            return false;
        }

        /// <summary>
        /// Reports, without changing state, whether the buffer is exactly "n" and the new key is a
        /// listed consonant, as when "n" is followed by K in "nka".
        /// </summary>
        public bool IsNEntered(Keys key)
        {
            // The comparison is against the lowercased buffer, so only a single N key matches.
            if (GetEnteredKeyString().Equals("n") && consonantKeySet.Contains(key))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when exactly one key is buffered, the new key repeats it, and it is a listed
        /// consonant: K then K is true, while N then N is false because N is not in the set.
        /// </summary>
        public bool IsSmallTsuEntered(Keys key)
        {
            if (enteredKeys.Count != 1)
            {
                return false;
            }

            // K twice gives "kk", which has no table entry, so EnterKey alone never completes such
            // a pair.
            if (enteredKeys[0] == key && consonantKeySet.Contains(key))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes っ directly and empties the buffer without a table lookup.
        /// </summary>
        public void SetSmallTsu()
        {
            Text = "っ";
            enteredKeys.Clear();
        }

        /// <summary>
        /// Undoes one step: a completed Text is cleared, and if keys are pending the last one is
        /// removed, so "ky" becomes "k". After a match the buffer is already empty, so only Text
        /// goes.
        /// </summary>
        public void BackKey()
        {
            if (!string.IsNullOrEmpty(Text))
            {
                Text = "";
            }
            if (enteredKeys.Count > 0)
            {
                enteredKeys.RemoveAt(enteredKeys.Count - 1);
            }
        }

        public bool IsEmpty
        {
            get
            {
                // True only when nothing is completed and nothing is pending; a half-typed "k" is
                // not empty.
                return string.IsNullOrEmpty(Text) && enteredKeys.Count == 0;
            }
        }

        /// <summary>
        /// 画面表示用のテキスト
        /// </summary>
        public string ViewText
        {
            get
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    // A Japanese UI shows the kana; every other language shows the romaji recorded
                    // when the syllable completed.
                    if (LanroviaUIResourceManager.CurrentLanguageID == MchaLanguageID.Japanese)
                    {
                        return Text;
                    }
                    else
                    {
                        return englishKeyText;
                    }
                }
                else
                {
                    // With no completed syllable, the pending keys are shown as typed, for example
                    // "ky".
                    return GetEnteredKeyString();
                }
            }
        }

        /// <summary>
        /// Joins each key's enum name and lowercases the result: Keys.K gives "K" and then "k". A
        /// non-letter key such as Keys.Space adds "space", which matches no entry.
        /// </summary>
        public string GetEnteredKeyString()
        {
            StringBuilder enteredKeyStringBuilder = new StringBuilder();
            foreach(Keys key in enteredKeys)
            {
                enteredKeyStringBuilder.Append(key.ToString());
            }
            return enteredKeyStringBuilder.ToString().ToLower();
        }

		/// <summary>
		/// インスタンスをコピーし、リソースが同じで変数値が同じものを作成する。
		/// </summary>
		public override void CopyFrom(AbstractCopyableObject<CmLip> rb)
		{
			// The as cast yields null for any object that is not a CmLip, and then nothing is
			// copied.
			CmLip lip = rb as CmLip;
			if (lip != null)
			{
				this.StartTime = lip.StartTime;
				this.Duration = lip.Duration;

				this.IsSelected = lip.IsSelected;
				this.Text = lip.Text;
				this.englishKeyText = lip.englishKeyText;
                // The pending keys are copied into this instance's own list, so the two objects do
                // not share one buffer.
                enteredKeys.Clear();
                enteredKeys.AddRange(lip.enteredKeys);
			}
		}

		protected override CmLip create()
		{
			return new CmLip();
		}

        protected override string beginTag
        {
            get { return BeginTag; }
        }

        protected override string endTag
        {
            get { return EndTag; }
        }

        public bool IsSelected { get; set; }

        public bool IsHovered { get; set; }

        public double AudioTime { get { return this.StartTime; } }

        /// <summary>
        /// Layout: StartTime and Duration as doubles, Text via ModelWriter, a byte key count, each
        /// key as a 32-bit int, then a byte length and the ASCII bytes of the romaji.
        /// ReadFromBinary must read in this order.
        /// </summary>
        public void WriteToBinary(BinaryWriter bw)
        {
            bw.Write(StartTime);
            bw.Write(Duration);
            ModelWriter.WriteString(bw, Text);
            // EnterKey keeps the buffer at 16 keys or fewer, well within one byte.
            bw.Write((byte)enteredKeys.Count);
            foreach (Keys key in enteredKeys)
            {
                bw.Write((int)key);
            }
            bw.Write((byte)englishKeyText.Length);
            // ASCII suffices for the romaji, which comes from lowercased key names.
            bw.Write(Encoding.ASCII.GetBytes(englishKeyText));

        }

        /// <summary>
        /// Reads the fields back in the exact order WriteToBinary writes them; any change to one
        /// must be mirrored in the other.
        /// </summary>
        public void ReadFromBinary(BinaryReader br)
        {
            StartTime = br.ReadDouble();
            Duration = br.ReadDouble();
            Text = ModelReader.ReadString(br);
            // Cleared first so keys from an earlier state do not remain ahead of the loaded ones.
            enteredKeys.Clear();
            // The key count is one byte, matching WriteToBinary.
            int enteredKeyCount = br.ReadByte();
            for (int i=0; i<enteredKeyCount; i++)
            {
                Keys key = (Keys)br.ReadInt32();
                enteredKeys.Add(key);
            }
            // The romaji length prefix is one byte, so at most 255 characters are read back.
            byte keyCnt = br.ReadByte();
            englishKeyText = Encoding.ASCII.GetString(br.ReadBytes(keyCnt));
        }
    }
}
