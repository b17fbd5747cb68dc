/*
 * Builds a tree of content entries in which each folder keeps an ordered list of children that are
 * files or further folders, and implements the content interface so a folder can sit in the same
 * lists as files. AddContent rejects a child already present by reference or by file name, and the
 * lookup and name-list methods walk the tree depth first in child order. WriteToString and
 * LoadContentFile save and restore the tree as tab-separated FOLDER and FILE lines, with every
 * loaded file treated as removable. Folders report a shared static texture index as their
 * thumbnail and carry no file name.
 */
using Lanrovia.Common.CommonFormats;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lanrovia.Common.DataManager
{
    /// <summary>
    /// コンテンツフォルダを表しているクラスです。
    /// </summary>
    public class LanroviaContentFolder : ILanroviaContentObject
    {
        /// <summary>
        /// Static, so one thumbnail texture index is shared by every folder; it stays -1 until
        /// something assigns it.
        /// </summary>
        private static int lanroviaContentFolderTextureIndex = -1;

        /// <summary>
        /// コンテンツフォルダ用テクスチャ画像のインデックスです。
        /// </summary>
        public static int LanroviaContentFolderTextureIndex
        {
            get { return LanroviaContentFolder.lanroviaContentFolderTextureIndex; }
            set { LanroviaContentFolder.lanroviaContentFolderTextureIndex = value; }
        }

        /// <summary>
        /// コンテンツ フォルダの名前です。
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// 選択可能なコンテンツかどうか。
        /// </summary>
        public bool IsUserSettable { get { return false; } }

        /// <summary>
        /// コンテンツフォルダなので、エラー状態はありません。
        /// </summary>
        public LanroviaContentObjectErrorState ErrorCode { get { return LanroviaContentObjectErrorState.OK; } }

        /// <summary>
        /// コンテンツフォルダなので、ディスプレイ上の名前はフォルダ名を返します。
        /// </summary>
        public string ContentName { get { return FolderName; } }

        /// <summary>
        /// フォルダなので、ファイル名は持ちません。
        /// </summary>
        public string ContentFileName { get { return null; } }

        /// <summary>
        /// フォルダ用のサムネイル テクスチャを返します。
        /// </summary>
        public int ContentThumbnailTextureIndex { get { return LanroviaContentFolder.LanroviaContentFolderTextureIndex; } }

        /// <summary>
        /// フォルダなので、サムネイルのファイル名は持ちません。
        /// </summary>
        public string ThumbnailFileName { get { return ""; } }

        /// <summary>
        /// フォルダなので、サムネイル ビットマップは持ちません。
        /// </summary>
        public System.Drawing.Bitmap ThumbnailBitmap { get { return null; } }

        /// <summary>
        /// フォルダのコンテンツ読み込み状態を返します。
        /// </summary>
        public LanroviaContentLoadingState LoadingState { get { return LanroviaContentLoadingState.Loaded; } }

        /// <summary>
        /// 削除可能なコンテンツフォルダかどうか。
        /// </summary>
        public bool IsRemovableContent { get { return true; } }

        /// <summary>
        /// Children in insertion order; Get, IndexOf and the saved text all follow this order.
        /// </summary>
        private List<ILanroviaContentObject> children = new List<ILanroviaContentObject>();
        /// <summary>
        /// Each folder has its own Random, used only by GetRandom.
        /// </summary>
        private Random rand = new Random();

        /// <summary>
        /// 新たな LanroviaContentFolder クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="folderName">コンテンツフォルダの名前。</param>
        public LanroviaContentFolder(string folderName)
        {
            this.FolderName = folderName;
        }

        /// <summary>
        /// コンテンツフォルダの直下のコンテンツを列挙します。
        /// </summary>
        public IEnumerable<ILanroviaContentObject> Children { get { return this.children; } }

        /// <summary>
        /// 見つかったコンテンツの数を取得します。
        /// </summary>
        public int Count { get { return this.children.Count; } }

        /// <summary>
        /// 指定したインデックスのコンテンツを取得します。
        /// </summary>
        /// <param name="index">インデックス。</param>
        /// <returns></returns>
        public ILanroviaContentObject Get(int index)
        {
            return this.children[index];
        }

        /// <summary>
        /// ランダムにコンテンツを取得します。
        /// </summary>
        /// <returns></returns>
        public ILanroviaContentObject GetRandom()
        {
            // rand.Next(Count) returns 0 to Count-1; on an empty folder it returns 0 and the
            // indexer throws ArgumentOutOfRangeException.
            return this.children[rand.Next(this.children.Count)];
        }

        /// <summary>
        /// コンテンツフォルダの直下にコンテンツを追加します。
        /// </summary>
        /// <param name="obj">コンテンツ。</param>
        public void AddContent(ILanroviaContentObject obj)
        {
            // A child is added only if neither the same object nor a child with the same file name
            // is present; a folder has a null file name, so folders are rejected only when the
            // same instance is already a child.
            if (!this.IsContainContent(obj) && !this.IsContainSameFileContent(obj))
                this.children.Add(obj);
        }

        /// <summary>
        /// コンテンツフォルダの直下にあるコンテンツを取り除きます。
        /// </summary>
        /// <param name="obj">コンテンツ。</param>
        public void RemoveContent(ILanroviaContentObject obj)
        {
            // List.Remove removes the first equal entry and does nothing if none is found.
            this.children.Remove(obj);
        }

        /// <summary>
        /// コンテンツフォルダの直下に、指定したコンテンツが含まれているかどうか。
        /// </summary>
        /// <param name="obj">コンテンツ。</param>
        /// <returns></returns>
        public bool IsContainContent(ILanroviaContentObject obj)
        {
            return this.children.Contains(obj);
        }

        /// <summary>
        /// コンテンツフォルダの直下に、同じファイル名のコンテンツが含まれているかどうか。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool IsContainSameFileContent(ILanroviaContentObject obj)
        {
            // Children with a null file name, such as folders, never count as matches, and a null
            // file name on obj matches nothing because string Equals(null) returns false.
            return this.children.Exists(mo => mo.ContentFileName != null && mo.ContentFileName.Equals(obj.ContentFileName));
        }

        /// <summary>
        /// コンテンツフォルダの直下に、指定したコンテンツがあればインデックスを、
        /// 無ければ -1 を返します。
        /// </summary>
        /// <param name="obj">コンテンツ。</param>
        /// <returns></returns>
        public int IndexOf(ILanroviaContentObject obj)
        {
            return this.children.IndexOf(obj);
        }

        /// <summary>
        /// TextWriter へ文字列に変換して書き込みます。
        /// </summary>
        /// <param name="sw">TextWriter。</param>
        public void WriteToString(StreamWriter sw)
        {
            // The folder line comes first so its files are read into it on load.
            sw.WriteLine("FOLDER\t{0}", FolderName);
            foreach (var mo in this.children)
            {
                // Only removable, non-folder children are written, so a ContentFileInfo built with
                // removable false is not in the saved text.
                if (mo.IsRemovableContent && !(mo is LanroviaContentFolder))
                    sw.WriteLine("FILE\t{0}\t{1}\t{2}",
                        mo.ContentName, mo.ContentFileName, mo.ThumbnailFileName);
            }
            // A FOLDER line opens a folder inside the one read before it, so the subfolders
            // follow the files.
            foreach (var folder in this.children.OfType<LanroviaContentFolder>())
            {
                folder.WriteToString(sw);
            }
        }

        /// <summary>
        /// 指定したファイルに書き出します。
        /// </summary>
        /// <param name="fileName">ファイル名。</param>
        public void WriteToFile(string fileName)
        {
            // StreamWriter overwrites an existing file.
            using (StreamWriter sw = new StreamWriter(fileName))
            {
                this.WriteToString(sw);
            }
        }

        /// <summary>
        /// 指定したファイル名のコンテンツ ファイルを検索します。
        /// </summary>
        /// <param name="fileName">コンテンツ ファイルのファイル名</param>
        /// <returns>見つからなかった場合は null を返します。</returns>
        public ILanroviaContentObject FindObject(string fileName)
        {
            // Depth-first search in child order: a subfolder is searched when reached, and the
            // check at the loop top ends the scan once it returned a match, so the first match in
            // that order wins.
            ILanroviaContentObject ret = null;
            foreach (var mo in this.children)
            {
                if (ret != null) break;
                var fo = mo as LanroviaContentFolder;
                if (fo != null)
                {
                    ret = fo.FindObject(fileName);
                }
                else
                {
                    // fileName is the receiver of Equals, so it must not be null; folders
                    // themselves are never matched, only searched into.
                    if (fileName.Equals(mo.ContentFileName))
                    {
                        ret = mo;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 指定したコンテンツ名を持つコンテンツ ファイルを検索します。
        /// </summary>
        /// <param name="contentName">コンテンツ名</param>
        /// <returns>見つからなかった場合は null を返します。</returns>
        public ILanroviaContentObject FindObjectByName(string contentName)
        {
            // Same walk as FindObject but matching ContentName; folder names themselves are not
            // matched.
            ILanroviaContentObject ret = null;
            foreach (var mo in this.children)
            {
                if (ret != null) break;
                var fo = mo as LanroviaContentFolder;
                if (fo != null)
                {
                    ret = fo.FindObjectByName(contentName);
                }
                else
                {
                    if (contentName.Equals(mo.ContentName))
                    {
                        ret = mo;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 指定した名称に対応した、一意なコンテンツ名を取得します。
        /// </summary>
        /// <param name="baseName">一意なコンテンツ名の取得に用いる名前。</param>
        /// <returns>引数に重複するものがあれば、末尾に数字を付与した文字列。</returns>
        public string GetUniqueName(string baseName)
        {
            // Collects every file content name in the tree and tries baseName, then baseName2,
            // baseName3 and so on; with Song and Song2 already used, Song3 is returned. Folder
            // names are not in the list, so a folder named baseName does not count.
            List<string> nameList = new List<string>();
            GetContainNameList(ref nameList);
            string name = baseName;
            int count = 2;
            while (nameList.Contains(name))
            {
                name = baseName + count.ToString();
                ++count;
            }
            return name;
        }

        /// <summary>
        /// このコンテンツフォルダに含まれる名前一覧を、nameList に返します。
        /// </summary>
        /// <param name="nameList">コンテンツフォルダに含まれる名前一覧</param>
        /// <remarks>再帰的に取得されます。</remarks>
        public void GetContainNameList(ref List<string> nameList)
        {
            // Recurses into subfolders and appends only non-folder names, so a name used in
            // several folders appears in the list more than once.
            foreach (var mo in Children)
            {
                var folder = mo as LanroviaContentFolder;
                if (folder != null)
                    folder.GetContainNameList(ref nameList);
                else
                    nameList.Add(mo.ContentName);
            }
        }

        /// <summary>
        /// 指定したファイルから Content ファイル一覧を読み込みます。
        /// ファイルが存在しなければ、デフォルトの名前を用いた、空の LanroviaContentFolder を返します。
        /// </summary>
        /// <param name="fileName">ファイル名。</param>
        /// <param name="defaultRootName">デフォルトのルート要素の名前。</param>
        /// <returns>LanroviaContentFolder クラスのインスタンス。</returns>
        public static LanroviaContentFolder LoadContentFile(string fileName, string defaultRootName)
        {
            // Stays null, and is returned as null, if the file exists but holds no valid FOLDER
            // line.
            LanroviaContentFolder rootFolder = null;
            if (File.Exists(fileName))
            {
                LanroviaContentFolder current = null;
                using (StreamReader sr = new StreamReader(fileName))
                {
                    while (sr.Peek() > -1)
                    {
                        string line = sr.ReadLine();
                        // Blank lines are skipped, and lines with an unknown keyword or the wrong
                        // number of tab-separated fields are ignored.
                        if (!string.IsNullOrEmpty(line))
                        {
                            string[] tokens = line.Split('\t');
                            if (tokens[0].Equals("FOLDER") && tokens.Length == 2)
                            {
                                LanroviaContentFolder folder = new LanroviaContentFolder(tokens[1]);
                                // The first FOLDER line becomes the root that is returned; each
                                // later folder is added to current and then replaces it, and no
                                // line moves current back up.
                                if (current != null)
                                    current.AddContent(folder);
                                else
                                    rootFolder = folder;
                                current = folder;

                            }
                            else if (tokens[0].Equals("FILE") && tokens.Length == 4)
                            {
                                // Every loaded file is marked removable, which WriteToString needs
                                // to save it again; AddContent drops a second file with the same
                                // file name in one folder.
                                ContentFileInfo mo = new ContentFileInfo(
                                        tokens[1], tokens[2], tokens[3], true);
                                // A FILE line before any FOLDER line finds current still null and
                                // throws NullReferenceException.
                                current.AddContent(mo);

                            }
                        }
                    }
                }
            }
            else
            {
                // A missing file gives an empty root named defaultRootName instead of null.
                rootFolder = new LanroviaContentFolder(defaultRootName);
            }
            return rootFolder;
        }

        /// <summary>
        /// 写真撮影を許可するかどうか。コンテンツフォルダでそんなことはない、はず。
        /// </summary>
        public bool IsAllowShotPhoto { get { return false; } }

        /// <summary>
        /// 動画撮影を許可するかどうか。コンテンツフォルダでそんなことはない、はず。
        /// </summary>
        public bool IsAllowRecordMovie { get { return false; } }

        /// <summary>
        /// 撮影物の出力時に警告を表示するかといえば、存在しないので NO。
        /// </summary>
        public bool IsHasOutputWarningMessage { get { return false; } }

        /// <summary>
        /// 撮影物の出力時に表示する警告メッセージです。
        /// </summary>
        /// <param name="langId">言語 ID</param>
        /// <returns>メッセージ</returns>
        public string GetOutputWarningMessage(MchaLanguageID langId) { return null; }
    }
}
