using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Lanrovia.Common.DataManager;
using System.IO;
using CTUtilCLR;
using System.Drawing;
using Lanrovia.Common.CommonFormats;

namespace Lanrovia.Common.Model
{
    /// <summary>
    /// LanroviaContentManagerから取得できるMoostaのコンテンツを継承し、ステージモデルとして抽象化したクラス。
    /// ステージはここから派生しています。
    /// </summary>
    public abstract class AbstractStageModel : ILanroviaContentObject
    {
        public string Name { get; set; }

        /// <summary>
        /// モデルの描画要求が来た時に呼ばれる。ここで実際に描画します。
        /// </summary>
        /// <param name="gi">グラフィックスインターフェース</param>
        public abstract void RenderModel(CtGraphicsInterface gi);

        public abstract void RenderLightEffect(CtGraphicsInterface gi);

        /// <summary>
        /// ステージモデルをアニメーションさせる時に呼ばれる。
        /// </summary>
        public abstract void AnimateStage();

        /// <summary>
        /// ステージのサムネイル画像のテクスチャインデックを返します。
        /// </summary>
        /// <returns>テクスチャIndex</returns>
        public abstract int ThumbnailTextureIndex { get; }

        /// <summary>
        /// リソース読み込み時に呼ばれる。
        /// </summary>
        /// <param name="gi">グラフィックスインターフェース</param>
        public abstract void LoadResource(CtGraphicsInterface gi);

        /// <summary>
        /// リソース解放要求時に呼ばれる。
        /// </summary>
        public abstract void ReleaseResource();

        /// <summary>
        /// ステージデータの内容ファイル名を取得する。
        /// </summary>
        public abstract string ContentFileName { get; }
        /// <summary>
        /// ステージのサムネイル用データを取得します
        /// </summary>
        public abstract string ThumbnailFileName { get; }

        /// <summary>
        /// AvatarConfig.xmlに使用可能ステージのファイル名が記述されていない場合はfalseです。
        /// Canny.xmlで切り替えることも出来ます。
        /// </summary>
        public abstract bool IsUserSettable { get; }

        /// <summary>
        /// All bits start set, so IsAllowShotPhoto (bit 0x01) and IsAllowRecordMovie (bit 0x02)
        /// both report true unless a derived class clears them; loadStageSetting reads a permission
        /// value but does not store it here.
        /// </summary>
        protected uint permissionFlags = 0xFFFFFFFF;
        /// <summary>
        /// GetOutputWarningMessage picks the first entry whose LanguageID matches, and
        /// IsHasOutputWarningMessage only checks that the list is non-empty, whatever the languages
        /// present.
        /// </summary>
        protected List<ModelStringData> outputWarningMessage = new List<ModelStringData>();

        /// <summary>
        /// 全RenderTargetに共通の背景色
        /// </summary>
        /// <remarks>
        /// setting.txtで「BackGroundColor」が指定されていない場合は125(50%)、glassの場合は0（100%）
        /// </remarks>
        private Color backGroundColor = Color.FromArgb(255, 125, 125, 125);
        /// <summary>
        /// Defaults to opaque mid-gray; a BackGroundColor record in the setting block overwrites
        /// all four channels, alpha included.
        /// </summary>
        public Color BackGroundColor
        {
            get { return backGroundColor; }
            set { backGroundColor = value; }
        }

        /// <summary>
        /// 省略可能なコンテンツであるか
        /// </summary>
        protected bool removableContent = true;
        /// <summary>
        /// 省略可能なコンテンツであるか
        /// </summary>
        public bool IsRemovableContent
        {
            get { return removableContent; }
        }

        /// <summary>
        /// ロード時に発生したエラー等のステータス
        /// </summary>
        public LanroviaContentObjectErrorState ErrorCode { get { return LanroviaContentObjectErrorState.OK; } }

        /// <summary>
        /// Filled in file order by BackGroundImage records, each starting with texture ID -1 for a
        /// derived class to replace after loading; GetStageBackGround indexes directly, so an
        /// out-of-range index throws.
        /// </summary>
        protected List<StageBackGround> stageBgList = new List<StageBackGround>();
        public int StageBackGroundListCount
        {
            get { return stageBgList.Count; }
        }
        public StageBackGround GetStageBackGround(int index)
        {
            return stageBgList[index];
        }
        public IEnumerable<StageBackGround> StageBackGroundList
        {
            get { return stageBgList; }
        }

        private bool isUseDropObject = true;
        /// <summary>
        /// Reports true only when use is enabled and a DropObjectImage record actually created a
        /// drop object; setting it true does not create one.
        /// </summary>
        public bool IsUseDropObject
        {
            get { return isUseDropObject && dropObject != null; }
            set { isUseDropObject = value; }
        }

        protected StageDropObject dropObject;
        /// <summary>
        /// Returns null when use is disabled even if a drop object was parsed, so callers must
        /// null-check in either case.
        /// </summary>
        public StageDropObject DropObject
        {
            get
            {
                if (isUseDropObject) { return dropObject; }
                return null;
            }
        }

        private float stageLoadedEffect = 1;

        /// <summary>
        /// These defaults are what remain when the setting block has no Lighting record.
        /// </summary>
        public AbstractStageModel()
        {
            this.Name = "stage";
            this.LightingModeName = "";
        }

        public string LightingModeName
        {
            get;
            set;
        }

        /// <summary>
        /// 背景画像の更新が必要な場合
        /// </summary>
        /// <param name="stageBg">更新されたStageBackGroundの値</param>
        public virtual void UpdateStageBackGround(StageBackGround stageBg)
        {
        }

        public virtual void RenderStageAfterCharacter(CtGraphicsInterface gi)
        {
        }

        // Update
        /// <summary>
        /// キャラクタアップデート前に呼ばれる仮想メソッド。
        /// </summary>
        /// <param name="updateParam">アップデート情報</param>
        public virtual void OnUpdateBeforeCharacter(ChStageUpdateParam updateParam) { }
        /// <summary>
        /// キャラクタアップデート後に呼ばれる仮想メソッド。
        /// </summary>
        /// <param name="updateParam"></param>
        public virtual void OnUpdateAfterCharacter(ChStageUpdateParam updateParam) { }

        // #### ILanroviaContentObject Implements ####
        public string ContentName { get { return Name; } }
        /// <summary>
        /// Bridges the content interface to the abstract thumbnail index so each derived stage
        /// supplies it only once.
        /// </summary>
        public int ContentThumbnailTextureIndex { get { return ThumbnailTextureIndex; } }
        /// <summary>
        /// The base always reports Loaded; derived classes may override to report another state.
        /// </summary>
        public virtual LanroviaContentLoadingState LoadingState { get { return LanroviaContentLoadingState.Loaded; } }

        /// <summary>
        /// ファイルをストリームから文字列に変換する
        /// </summary>
        /// <param name="br">ファイルストリーム</param>
        /// <returns></returns>
        private String loadString(BinaryReader br)
        {
            // Reads a 16-bit length, then that many 16-bit code units, each cast straight to char;
            // a length of 0 gives an empty result, and a truncated stream makes BinaryReader
            // throw.
            UInt16 strSize = br.ReadUInt16();    //文字列の長さ
            StringBuilder sb = new StringBuilder();
            for (UInt16 j = 0; j < strSize; j++)
            {
                sb.Append(
                    (char)br.ReadUInt16());
            }

            return sb.ToString();
        }

        /// <summary>
        /// 依存関係を解消するために先にロードするヘッダ情報をロードする。継承先でオーバーライドしてここの処を行う必要がある。
        /// </summary>
        public virtual void LoadHeader() 
        {
        }

        /// <summary>
        /// ステージのサムネイル用テクスチャデータを取得
        /// </summary>
        public virtual Bitmap ThumbnailBitmap { get { return null; } }

        public float StageLoadedEffect
        {
            get { return stageLoadedEffect; }
            set { stageLoadedEffect = value; }
        }

        /// <summary>
        /// setting.txtの内容を読み込む。（継承先での独自拡張有り。）
        /// </summary>
        /// <param name="br"></param>
        protected void loadStageSetting(BinaryReader br)
        {
            // The first two 32-bit values are read only to advance the reader, so the record count
            // that follows is taken from the right offset.
            Int32 backGroundColorR = br.ReadInt32();    //ignore
            Int32 permission = br.ReadInt32();  //ignore
            UInt32 settingRecords = br.ReadUInt32();    //設定の行数分ループ。※各行はコロン区切りで、1個目は機能名、2個目以降がパラメータ
            for (UInt32 i = 0; i < settingRecords; i++)
            {
                // Each record is split on every colon, and the branches below match both the
                // keyword and the exact field count; a record with any other count, including a
                // value that itself contains a colon, is skipped, as are unknown keywords.
                string[] str = loadString(br).Split(':');

                if (str[0].Equals("Lighting") && str.Length == 2)
                {
                    this.LightingModeName = str[1];
                }
                else if (str[0].Equals("BackGroundImage") && str.Length == 3)
                {
                    StageBackGround bg = new StageBackGround();
                    // Float fields use the invariant culture, so the data must use '.' as the
                    // decimal separator whatever the system locale; a malformed number throws
                    // FormatException and stops the rest of the block from loading.
                    bg.TranslateScale = Single.Parse(str[1], CultureInfo.InvariantCulture);
                    bg.FileName = str[2];
                    bg.BackGroundTextureIDNumber = -1;
                    stageBgList.Add(bg);
                }
                else if (str[0].Equals("DropObjectImage") && str.Length == 4)
                {
                    // A later DropObjectImage record replaces the earlier object entirely,
                    // discarding any speed or space values already applied to it.
                    dropObject = new StageDropObject();
                    dropObject.ObjectCount = Int32.Parse(str[1]);
                    dropObject.ObjectSize = Single.Parse(str[2], CultureInfo.InvariantCulture);
                    dropObject.FileName = str[3];
                    dropObject.ObjectTextureIndex = -1;
                }
                else if (str[0].Equals("DropObjectSpeedRange") && str.Length == 7)
                {
                    // Speed and space records only modify an existing drop object, so they take
                    // effect only when they follow DropObjectImage; earlier ones are dropped.
                    if (this.dropObject != null)
                    {
                        CtVector3D speedMin = new CtVector3D();
                        CtVector3D speedMax = new CtVector3D();

                        // Fields alternate minimum and maximum per axis: X min, X max, Y min, Y
                        // max, Z min, Z max.
                        speedMin.X = Single.Parse(str[1], CultureInfo.InvariantCulture);
                        speedMax.X = Single.Parse(str[2], CultureInfo.InvariantCulture);
                        speedMin.Y = Single.Parse(str[3], CultureInfo.InvariantCulture);
                        speedMax.Y = Single.Parse(str[4], CultureInfo.InvariantCulture);
                        speedMin.Z = Single.Parse(str[5], CultureInfo.InvariantCulture);
                        speedMax.Z = Single.Parse(str[6], CultureInfo.InvariantCulture);

                        dropObject.MinSpeedRange = speedMin;
                        dropObject.MaxSpeedRange = speedMax;
                    }
                }
                else if (str[0].Equals("DropObjectSpace") && str.Length == 5)
                {
                    if (this.dropObject != null)
                    {
                        dropObject.ObjectFieldScale = Single.Parse(str[1], CultureInfo.InvariantCulture);
                        dropObject.ObjectCreateHeight = Single.Parse(str[2], CultureInfo.InvariantCulture);
                        dropObject.ObjectDeleteHeight = Single.Parse(str[3], CultureInfo.InvariantCulture);
                        dropObject.ObjectGroundHeight = Single.Parse(str[4], CultureInfo.InvariantCulture);
                    }
                }
                else if (str[0].Equals("BackGroundColor") && str.Length == 5)
                {
                    // Fields are alpha, red, green and blue as fractions; each is scaled by 255,
                    // clamped to 0..255 and truncated, so 0.5 becomes 127 and 1.2 becomes 255.
                    this.BackGroundColor = Color.FromArgb(
                        (int)CtMath.Clamp(Single.Parse(str[1], CultureInfo.InvariantCulture) * 255, 0.0f, 255.0f),
                        (int)CtMath.Clamp(Single.Parse(str[2], CultureInfo.InvariantCulture) * 255, 0.0f, 255.0f),
                        (int)CtMath.Clamp(Single.Parse(str[3], CultureInfo.InvariantCulture) * 255, 0.0f, 255.0f),
                        (int)CtMath.Clamp(Single.Parse(str[4], CultureInfo.InvariantCulture) * 255, 0.0f, 255.0f)
                    );
                }
            }
        }

        public bool IsAllowShotPhoto
        {
            get { return (permissionFlags & 0x01) == 0x01; }
        }

        public bool IsAllowRecordMovie
        {
            get { return (permissionFlags & 0x02) == 0x02; }
        }

        public bool IsHasOutputWarningMessage
        {
            get { return (outputWarningMessage.Count > 0); }
        }

        /// <summary>
        /// Returns the text for the requested language, or an empty string when no entry matches;
        /// no other language is tried as a fallback.
        /// </summary>
        public string GetOutputWarningMessage(MchaLanguageID langId)
        {
            ModelStringData message = outputWarningMessage.Find(
                delegate(ModelStringData ms) { return (ms.LanguageID == (int)langId); }
            );
            if (message!=null)
            {
                return message.Text;
            }
            return "";
        }

        protected List<string> copyrights = new List<string>();
        public List<string> Copyrights
        {
            get
            {
                return copyrights;
            }
        }

    }
}
