using Lanrovia.Common.CommonFormats;
using System;

namespace Lanrovia.Common.DataManager
{
    /// <summary>
    /// Content ファイルを表すクラスです。
    /// </summary>
    public class ContentFileInfo : ILanroviaContentObject 
    {
        private bool isRemovable = true;
        private string thumbnailFileName = "";
        private string contentName = "";
        private string contentFileName = "";

        /// <summary>
        /// 新たな Content のインスタンスを生成します。
        /// </summary>
        /// <param name="name">コンテンツ名</param>
        /// <param name="fileName">Content ファイル名。</param>
        /// <param name="thumName">サムネイル ファイル名。</param>
        /// <param name="removable">削除可能であるかどうか</param>
        public ContentFileInfo(string name, string fileName, string thumName, bool removable)
        {
            this.isRemovable = removable;
            this.thumbnailFileName = thumName;
            this.contentName = name;
            this.contentFileName = fileName;
        }

        /// <summary>
        /// コンテンツの表示名です。
        /// </summary>
        public string ContentName { get { return contentName; } }

        /// <summary>
        /// コンテンツのファイル名です。
        /// </summary>
        public string ContentFileName { get { return contentFileName; } }

        /// <summary>
        /// Content ファイルを表すサムネイルを保持するテクスチャ画像のインデックスです。
        /// </summary>
        public int ContentThumbnailTextureIndex { get { return -1; } }

        /// <summary>
        /// Content ファイルを表すサムネイル ファイルのファイル名です。
        /// </summary>
        public String ThumbnailFileName { get { return thumbnailFileName; } }

        /// <summary>
        /// Content ファイルを表すサムネイル ビットマップです。
        /// </summary>
        public System.Drawing.Bitmap ThumbnailBitmap { get { return null; } }

        /// <summary>
        /// Content ファイルのエラー状態を返します。
        /// </summary>
        public LanroviaContentObjectErrorState ErrorCode { get { return LanroviaContentObjectErrorState.OK; } }

        /// <summary>
        /// 削除可能なコンテンツかどうか。
        /// </summary>
        public bool IsRemovableContent { get { return isRemovable; } }

        /// <summary>
        /// 選択可能なコンテンツかどうか。
        /// </summary>
        public bool IsUserSettable { get { return false; } }

        /// <summary>
        /// コンテンツの読み込み状態。
        /// </summary>
        public LanroviaContentLoadingState LoadingState { get { return LanroviaContentLoadingState.NotLoaded; } }

        /// <summary>
        /// 写真撮影を許可するかといえば、NO。
        /// </summary>
        public bool IsAllowShotPhoto { get { return false; } }

        /// <summary>
        /// 動画撮影を許可するかといえば、NO。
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
