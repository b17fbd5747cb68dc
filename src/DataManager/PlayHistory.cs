namespace Lanrovia.Common.DataManager
{
    /// <summary>
    /// /履歴を保存するデータ
    /// </summary>
    public class PlayHistory
    {
        /// <summary>
        /// 履歴のカテゴリ
        /// </summary>
        public PlayHistoryCategory ContentsCategory;

        /// <summary>
        /// 再生した秒数
        /// </summary>
        public int PlayDuration;
        /// <summary>
        /// リスト名
        /// </summary>
        public string ContentsName = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name"></param>
        /// <param name="duration"></param>
        public PlayHistory(string name, int duration, PlayHistoryCategory category)
        {
            ContentsName = name;
            ContentsCategory = category;
            PlayDuration = duration;

        }
    }
}
