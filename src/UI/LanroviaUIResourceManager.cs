/*
 * Static store for UI resources: images read from the img folder beside the executable, and
 * translated text read from tab-separated files under the Language folder. Text lookups go through
 * GetText, which returns the key itself when no translation exists and records every key it is
 * asked for; WriteCalledStringKeys later dumps those keys with their current translations as a
 * dictionary file. Setting CurrentLanguage reloads the dictionary and raises
 * CurrentLanguageChanged, while InitalizeTextResource switches language without the event. The
 * Replace methods walk control and menu trees rewriting displayed text through GetText, and the
 * dialog helpers build file filters from translated labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PririVel.UIControl2D;
using Lanrovia.Common.CommonFormats;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.IO;
using Lanrovia.Common.DataManager;

namespace Lanrovia.Common.UI
{
    public static class LanroviaUIResourceManager
    {
        public const string LanguageKey_Japanese = "Japanese";
        public const string LanguageKey_English = "English";
        public const string LanguageKey_Chinese = "Chinese";
        public const string LanguageKey_Germany = "Germany";
        /// <summary>
        /// Keys are bare file names or names given by callers; the bitmaps are held here and
        /// disposed by ClearResources.
        /// </summary>
        private static Dictionary<string, Bitmap> imageResourceDictionary = new Dictionary<string, Bitmap>();

        /// <summary>
        /// 画像リソース格納ディレクトリ
        /// </summary>
        public static string ImageResourceDirectory
        {
            get 
            {
                return Path.Combine(Application.StartupPath, "img");
            }
        }

        /// <summary>
        /// イメージリソースを格納フォルダから読み込む
        /// </summary>
        public static void LoadImageResources()
        {
            // The map is emptied first so it reflects exactly the image files now in the folder; a
            // missing folder leaves it empty.
            imageResourceDictionary.Clear();
            if (!Directory.Exists(ImageResourceDirectory)) return;
            foreach (string path in Directory.GetFiles(ImageResourceDirectory))
            {
                // Only png, bmp, jpg, jpeg and gif files are loaded, matched on the extension
                // regardless of case, and each is keyed by its bare file name.
                if (Regex.IsMatch(path, @"\.(png|bmp|jpe?g|gif)$", RegexOptions.IgnoreCase)) AddImageResource(Path.GetFileName(path));
            }
        }

        /// <summary>
        /// リソースの指定した画像を追加する
        /// </summary>
        /// <param name="imageName"></param>
        public static void AddImageResource(string imageName)
        {
            string path = Path.Combine(ImageResourceDirectory, imageName);
            // An existing key is kept, so the first image loaded under a name stays until the map
            // is cleared.
            if (File.Exists(path) && !imageResourceDictionary.ContainsKey(imageName))
            {
                imageResourceDictionary.Add(imageName, new Bitmap(path));
            }
        }

        public static void AddImageResource(string imageName,Bitmap bmp)
        {
            // Same first-one-wins rule; a bitmap passed in is later disposed by ClearResources
            // along with the rest.
            if (!imageResourceDictionary.ContainsKey(imageName))
            {
                imageResourceDictionary.Add(imageName, bmp);
            }
        }

        public static void ClearResources()
        {
            foreach (var b in imageResourceDictionary.Values) b.Dispose();
            imageResourceDictionary.Clear();
        }

        /// <summary>
        /// Writes an Int32 count, then every name, then for each name an Int64 length followed by
        /// that many bytes; names and payloads follow the same key order so a reader can pair them.
        /// </summary>
        public static void WriteToStream(BinaryWriter bw)
        {
            var ids = new List<string>();

            //画像リソースの記録(計数）                                
            bw.Write(imageResourceDictionary.Count);
            foreach (var imageKey in imageResourceDictionary.Keys)
            {
                bw.Write(imageKey);
                ids.Add(imageKey);
            }


            //画像リソースの記録                    
            var buf = new byte[1024];

            foreach (string name in ids)
            {
                string path = Path.Combine(ImageResourceDirectory, name);
                // An image backed by a file is copied byte for byte from disk, so the stream keeps
                // the original file format rather than the loaded bitmap.
                if (File.Exists(path))
                {
                    using (FileStream fStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        // Seeking to the end returns the file length, written as the prefix before
                        // rewinding to copy the data.
                        long length = fStream.Seek(0, SeekOrigin.End);
                        fStream.Seek(0, SeekOrigin.Begin);

                        bw.Write(length);

                        // Copies in 1024-byte chunks until Read returns 0 at the end of the file.
                        while (true)
                        {
                            var readlen = fStream.Read(buf, 0, buf.Length);
                            if (readlen == 0) break;
                            bw.Write(buf, 0, readlen);
                        }
                    }

                }
                else
                {
                    // An image added as a bitmap has no file: its data is written as PNG.
                    using (var ms = new MemoryStream())
                    {
                        imageResourceDictionary[name].Save(ms, ImageFormat.Png);
                        // The length is a long here too, matching the file branch so every payload
                        // has the same prefix type.
                        bw.Write(ms.Length);
                        bw.Write(ms.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// 指定したキーのイメージリソースを取得する
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static Bitmap GetImageResource(string key)
        {
            // Returns null for an unknown key, so callers must check before drawing.
            if (imageResourceDictionary.ContainsKey(key))
            {
                return imageResourceDictionary[key];
            }
            return null;
        }

        /// <summary>
        /// 言語が変わった際に発生するイベント
        /// </summary>
        public static event EventHandler CurrentLanguageChanged;

        /// <summary>
        /// 多言語リソース格納ディレクトリ
        /// </summary>
        public static string MultiLangResourceDirectiory
        {
            get
            {
                return Path.Combine(Application.StartupPath, "Language");
            }
        }

        /// <summary>
        /// カレント言語使用リソースディレクトリ
        /// </summary>
        public static string CurrentLangResourceDirectiory
        {
            get
            {
                // Falls back to the English folder when the current language has no folder of its
                // own.
                string dir = System.IO.Path.Combine(MultiLangResourceDirectiory, currentLanguage);
                if (System.IO.Directory.Exists(dir)) return dir;
                else return System.IO.Path.Combine(MultiLangResourceDirectiory, LanguageKey_English);
            }
        }

        /// <summary>
        /// カレント言語文字列リソースファイルパス
        /// </summary>
        public static string CurrentLangTextFilePath
        {
            get
            {
                return GetLangTextFilePath(currentLanguage);
            }
        }

        public static string GetLangTextFilePath(string langKey)
        {
            // e.g. "English" gives StartupPath\Language\English\Text.tsv; no fallback to English
            // is applied here.
            return System.IO.Path.Combine(System.IO.Path.Combine(MultiLangResourceDirectiory, langKey), "Text.tsv");
        }

        /// <summary>
        /// カレント言語文字列リソースファイルパス（英語辞書）
        /// </summary>
        public static string CurrentLangTextFilePath2
        {
            get
            {
                return GetLangTextFilePath2(currentLanguage);
            }
        }
        public static string GetLangTextFilePath2(string langKey)
        {
            return System.IO.Path.Combine(System.IO.Path.Combine(MultiLangResourceDirectiory, langKey), "Text2.tsv");
        }

        /// <summary>
        /// 使用言語
        /// </summary>
        public static string CurrentLanguage
        {
            get { return LanroviaUIResourceManager.currentLanguage; }
            set
            {
                // Setting the same value does nothing: no reload and no event; the event's sender
                // is null because the class is static.
                if (!currentLanguage.Equals(value))
                {
                    LanroviaUIResourceManager.currentLanguage = value;
                    LoadCurrentTextResource();
                    
                    if (CurrentLanguageChanged != null) CurrentLanguageChanged(null,EventArgs.Empty);                    
                }
            }
        }
        /// <summary>
        /// Starts as Japanese; until a text file is loaded the dictionary is empty and GetText
        /// returns every key unchanged.
        /// </summary>
        private static string currentLanguage = LanguageKey_Japanese;
      
        /// <summary>
        /// カレント言語リソースをロードする
        /// </summary>
        /// <returns></returns>
        public static void LoadCurrentTextResource()
        {
            // Cleared first so translations from the previous language do not survive; if neither
            // file exists the dictionary stays empty.
            uiTextDictionary.Clear();
            if (System.IO.File.Exists(CurrentLangTextFilePath))
            {
                using (var sr = new System.IO.StreamReader(CurrentLangTextFilePath))
                {
                    LoadUITextResources(sr);
                }
            }

            // Read after Text.tsv, so any key present in both files takes its value from
            // Text2.tsv.
            if (System.IO.File.Exists(CurrentLangTextFilePath2))
            {
                using (var sr = new System.IO.StreamReader(CurrentLangTextFilePath2))
                {
                    LoadUITextResources(sr);
                }
            }            
        }

        public static void InitalizeTextResource(string languageKey)
        {
            // Sets the language directly, skipping both the same-value check and
            // CurrentLanguageChanged.
            currentLanguage = languageKey;
            LoadCurrentTextResource();
        }

        private static Dictionary<string, string> uiTextDictionary = new Dictionary<string, string>();

        /// <summary>
        /// カレント設定言語を表記する文字列（母国語で"日本語"、"英語"などと記す）
        /// </summary>
        public static string CurrentLanguageExpression
        {
            get
            {                
                return GetLanguageExpression(currentLanguage);
            }
        }

        public static string GetLanguageExpression(string lang)
        {
            // Looks up the language key itself in the text dictionary, so "English" shows whatever
            // the loaded file maps it to, or "English" if nothing does.
            return GetText(lang);            
        }

        /// <summary>
        /// 現在選択言語を取得する
        /// </summary>
        public static MchaLanguageID CurrentLanguageID
        {
            get
            {
                // Any key not matched here, including English and unknown names, maps to English.
                if (currentLanguage.Equals(LanguageKey_Japanese)) return MchaLanguageID.Japanese;
                else if (currentLanguage.Equals(LanguageKey_Chinese)) return MchaLanguageID.Chinese;
                else if (currentLanguage.Equals(LanguageKey_Germany)) return MchaLanguageID.Germany;
                else return MchaLanguageID.English;
            }
        }

        /// <summary>
        /// 列挙可能な言語Id列挙
        /// </summary>
        public static string[] EnumLanguageSettings()
        {
            // Each subfolder name of the Language folder counts as a language key, whether or not
            // it holds text files; a missing Language folder makes this throw.
            var dirs = Directory.GetDirectories(MultiLangResourceDirectiory);
            var languages = new List<string>();
            foreach (var d in dirs)
            {
                var key = Path.GetFileName(d);
                languages.Add(key);
            }
            return languages.ToArray();
        }       

        /// <summary>
        /// 指定したTextReaderから言語辞書をロードする
        /// </summary>
        /// <param name="tr"></param>
        public static void LoadUITextResources(TextReader tr)
        {
            if (tr == null) return;

            // Peek returns -1 at the end of the input, which ends the loop.
            while (tr.Peek() > -1)
            {
                var line = tr.ReadLine();
                if (string.IsNullOrEmpty(line)) continue;
                if (line.Length >= 3)
                {
                    // Lines starting with "---" are skipped, and a line starting with "_/_" stops
                    // reading so the rest of the file is ignored.
                    if (line[0] == '-' && line[1] == '-' && line[2] == '-') continue;
                    if (line[0] == '_' && line[1] == '/' && line[2] == '_') break;
                }

                var tsv = line.Split('\t');
                // Only lines with exactly one tab are used, e.g. "Open\tOpen file" maps key
                // "Open"; a later line with the same key overwrites the earlier value.
                if (tsv.Length == 2)
                {
                    if (!uiTextDictionary.ContainsKey(tsv[0]))
                    {
                        uiTextDictionary.Add(tsv[0], tsv[1]);
                    }
                    else
                    {
                        uiTextDictionary[tsv[0]] = tsv[1];
                    }
                }
            }
        }

        /// <summary>
        /// テキストの翻訳を取得する
        /// 翻訳辞書に該当項目がなければ、指定したテキストが返る 
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string GetText(string text, params object[] args)
        {
            // The key is translated first and then formatted, so placeholders must appear in the
            // translation; an untranslated "{0} files" with 3 gives "3 files".
            return string.Format(GetText(text), args);
        }

        /// <summary>
        /// Filled by GetText with every key requested; it only grows, and
        /// ReloadWriteCalledStringKeys can seed it from a file.
        /// </summary>
        private static HashSet<string> calledKeys = new HashSet<string>();

        public static string GetText(string key)
        {           
            // Recorded whether or not a translation exists, so missing entries also show up in
            // WriteCalledStringKeys.
            if (!calledKeys.Contains(key))
            {
                calledKeys.Add(key);
            }

            if (uiTextDictionary.ContainsKey(key))
            {
                return uiTextDictionary[key];
            }
            // With no translation the key itself is shown, so keys double as the default text.
            return key;
        }

        public static string GetText(List<ModelStringData> strList)
        {
            // Entries are matched by comparing their LanguageID with the integer value of the
            // current MchaLanguageID.
            int tgtLanguage = (int)CurrentLanguageID;
            var text = "";
            foreach (var d in strList)
            {
                if (d.LanguageID == tgtLanguage)
                {
                    text = d.Text;
                    break;
                }
            }

            // If the current language has no entry or its text is empty, the first non-empty text
            // in list order is used, and "" when there is none.
            if (!string.IsNullOrEmpty(text)) return text;

            foreach (var d in strList)
            {
                if (!string.IsNullOrEmpty(d.Text)) return d.Text;
            }
            return "";
        }

        /// <summary>
        /// 呼び出し済み項目のキーをリロードする
        /// </summary>
        /// <param name="tr"></param>
        public static void ReloadWriteCalledStringKeys(TextReader tr)
        {
            // Reads the same tab-separated format WriteCalledStringKeys writes and adds each first
            // column to the recorded keys; translations are left untouched.
            if (tr == null) return;

            while (tr.Peek() > -1)
            {
                var line = tr.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    var tsv = line.Split('\t');
                    if (tsv.Length == 2)
                    {
                        if (!calledKeys.Contains(tsv[0]))
                        {
                            calledKeys.Add(tsv[0]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定したTextWriterに呼び出し済み項目の現在の言語に適合した辞書を出力する
        /// </summary>
        /// <param name="tw"></param>
        public static void WriteCalledStringKeys(TextWriter tw)
        {
            // Iterates a copy of the recorded keys rather than the set itself.
            var orgKeys = new List<string>(calledKeys.ToArray());

            foreach (var key in orgKeys)
            {
                // Keys made entirely of ASCII letters, digits and the listed punctuation ranges
                // are skipped; any other key, including one with a space or non-ASCII characters,
                // is written.
                if (!Regex.IsMatch(key, "^[a-zA-Z0-9!-/:-@¥[-`{-~]+$"))
                {
                    if (uiTextDictionary.ContainsKey(key))
                    {
                        // An untranslated key is written mapped to itself, so the output can serve
                        // as a template to fill in.
                        tw.WriteLine("{0}\t{1}", key, uiTextDictionary[key]);
                    }
                    else tw.WriteLine("{0}\t{1}", key, key);
                }
            }
        }

        /// <summary>
        /// ユーザーインターフェースコントロールにおける表記を置き換える
        /// </summary>
        /// <param name="parentCtrl"></param>
        public static void ReplaceControlText(Control parentCtrl)
        {
            // The control's own text is translated before recursing, so every nested level is
            // handled.
            parentCtrl.Text = GetText(parentCtrl.Text);
            foreach (Control c in parentCtrl.Controls)
            {
                // TextBox controls and anything inside them are skipped, so their contents are
                // left as entered.
                if (!(c is TextBox))
                {
                    var slider = c as HSliderBarWithLabel;
                    if (slider != null)
                    {
                        // The slider's Label is translated as well as its Text, which the
                        // recursive call handles.
                        slider.Label = GetText(slider.Label);
                    }
                    ReplaceControlText(c);
                }
            }
        }

        /// <summary>
        /// ユーザーインターフェースコントロールの翻訳を行う（TooltipTextのみ）
        /// </summary>
        /// <param name="toolTip"></param>
        /// <param name="parentCtrl"></param>
        public static void ReplaceToolTipText(ToolTip toolTip, Control parentCtrl)
        {
            // A control without a tooltip is left alone; recursion reaches every child, TextBoxes
            // included.
            var tip = toolTip.GetToolTip(parentCtrl);
            if (!string.IsNullOrEmpty(tip)) toolTip.SetToolTip(parentCtrl, GetText(tip));
            
            foreach (Control c in parentCtrl.Controls)
            {
                ReplaceToolTipText(toolTip, c);
            }            
        }

        /// <summary>
        /// ユーザーインターフェースコントロールにおける表記を置き換える
        /// </summary>
        /// <param name="parentItem"></param>
        public static void ReplacMenuText(ToolStripItem parentItem)
        {
            parentItem.Text = GetText(parentItem.Text);

            var item = parentItem as ToolStripMenuItem;
            if (item != null)
            {
                // Recurses through every nested drop-down level of the menu.
                foreach (var i in item.DropDownItems)
                {
                    ReplacMenuText(i as ToolStripItem);
                }
            }
        }

        /// <summary>
        /// ユーザーインターフェースコントロールにおける表記を置き換える
        /// </summary>
        /// <param name="toolStrip"></param>
        public static void ReplacMenuText(ToolStrip toolStrip)
        {
            toolStrip.Text = GetText(toolStrip.Text);
            foreach (var item in toolStrip.Items)
            {
                ReplacMenuText(item as ToolStripItem);
            }
        }


        public static OpenFileDialog GetModelFileOpenDialog()
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            // A filter is pairs of "label|patterns" joined by '|'; the first pair lists all model
            // extensions at once.
            fileDlg.Filter = GetText("読み込み可能ファイル") + "|*.pmd;*.pmx;*.mcha;*.dmcha;*.vrm|" + GetText("キャラミん キャラクタモデル") + "|*.mcha;*.dmcha|" +
                GetText("MMDモデルファイル") + "|*.pmd;*.pmx" + "|" + GetText("VRM") + "|*.vrm";
            fileDlg.Multiselect = false;
            return fileDlg;
        }


        public static OpenFileDialog GetStageFileOpenDialog()
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.Filter = GetText("読み込み可能ファイル") + "|*.mstg;*.dmstg|" + GetText("キャラミん ステージモデル") + "|*.mstg;*.dmstg";
            fileDlg.Multiselect = false;
            return fileDlg;
        }

        /// <summary>
        /// 音楽ファイル開きダイアログを取得する
        /// </summary>
        /// <returns></returns>
        public static OpenFileDialog GetAudioFileOpenDialog()
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            // Uses whatever decoders are registered with AudioDecoderManager; with none registered
            // only .omm and .momp appear.
            var exts = Lanrovia.Common.Song.AudioDecoderManager.Manager.GetSupportedAudioFileExtensions();
            string allExt = "";
            foreach (var ext in exts)
            {
                // e.g. ".mp3" and ".wav" give "*.mp3;*.wav;" here and "MP3|*.mp3|WAV|*.wav|"
                // below; the trailing separators are completed by the fixed entries that follow.
                allExt += string.Format("*{0};",ext);
            }
            string extDetails = "";
            foreach (var ext in exts)
            {
                var e = ext.Replace(".", "").ToUpper();
                extDetails += string.Format("{0}|*{1}|", e, ext);
            }
            
            fileDlg.Filter = LanroviaUIResourceManager.GetText("読み込み可能ファイル") + "|" + allExt + "*.omm;*.momp" + "|"
                + extDetails + LanroviaUIResourceManager.GetText("OMP用再生ファイル") + "|*.omm" + "|" + LanroviaUIResourceManager.GetText("MOMP") + "|*.momp";
            fileDlg.Multiselect = true;

            return fileDlg;
        }

        public static DialogResult ShowOutputWarningDialog(IWin32Window owner,List<ILanroviaContentObject> objects)
        {
            var warningObjects = new List<ILanroviaContentObject>();
            foreach (var o in objects)
            {
                // Null entries are skipped; when no object has a warning, OK is returned without
                // showing anything.
                if (o != null && o.IsHasOutputWarningMessage)
                {
                    warningObjects.Add(o);
                }
            }

            if (warningObjects.Count == 0) return DialogResult.OK;

            // The dialog is disposed after it closes, and its result is passed back to the caller.
            using (var dlg = new FormWarningDialog(warningObjects))
            {
                return dlg.ShowDialog(owner);
            }
        }
    }
}
