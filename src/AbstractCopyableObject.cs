/*
 * Gives a self-typed base class for objects that can be copied, cloned and saved as tagged text.
 * Clone asks the derived class's create for a blank instance and then fills it with CopyFrom. The
 * base CopyFrom does nothing, so every derived class must override it to carry its data. CloneList
 * and CopyList apply that same pair across lists. Write emits beginTag, then the settings, then
 * endTag. Read does not look for beginTag: every non-empty line before the end tag, including a
 * begin tag still in the stream, goes to Api.LoadSettingParams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Codeplex;

namespace Lanrovia.Common
{
    /// <summary>
    /// 共通オブジェクトの抽象クラス
    /// </summary>
    /// <typeparam name="Type"></typeparam>
    public abstract class AbstractCopyableObject<Type> where Type : AbstractCopyableObject<Type>
    {

        /// <summary>
        /// インスタンスを生成
        /// </summary>
        /// <returns></returns>
        protected abstract Type create();

        /// <summary>
        /// 受け取ったオブジェクトのデータを、自身に上書きコピーする
        /// </summary>
        /// <param name="rb"></param>
        public virtual void CopyFrom(AbstractCopyableObject<Type> rb)
        {
        }

        /// <summary>
        /// 自身を複製する
        /// クローンはCopyFromを使っておこなう
        /// </summary>
        /// <returns></returns>
        public virtual Type Clone()
        {
            // create only supplies an empty object of the derived type, so what the clone holds
            // depends entirely on the derived CopyFrom override.
            var retVal = create();
            retVal.CopyFrom(this);
            return retVal;
        }

        /// <summary>
        /// クローンして返す
        /// </summary>
        /// <param name="rbList"></param>
        /// <returns></returns>
        static public List<Type> CloneList(List<Type> rbList)
        {
            List<Type> retList = new List<Type>();
            // Each element is cloned on its own into a new list; a null rbList throws as soon as
            // the foreach starts.
            foreach (var item in rbList)
            {
                retList.Add(item.Clone());
            }
            return retList;
        }

        /// <summary>
        /// 同じ要素数のリスト同士なら、特定のプロパティを上書きコピーする
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="src"></param>
        static public void CopyList(List<Type> dest, List<Type> src)
        {
            // The loop runs over dest's count and indexes src with the same i, so src needs at
            // least as many elements as dest, and extra src elements are ignored. Example: dest of
            // 3 and src of 5 copies src[0] to src[2], while dest of 3 and src of 2 throws at i =
            // 2.
            for (int i = 0; i < dest.Count; i++)
            {
                dest[i].CopyFrom(src[i]);
            }
        }


        /// <summary>
        /// テキストで書き出す
        /// </summary>
        /// <param name="tw"></param>
        public void Write(TextWriter tw)
        {
            tw.WriteLine(this.beginTag);
            // The type name plus " Write" goes to the settings writer as a label, and the settings
            // are written between the begin and end tag lines.
            Api.SaveSettingParams(this, tw, this.GetType().ToString() + " Write");
            tw.WriteLine(this.endTag);
        }

        /// <summary>
        /// テキストから書かれた文字列を読み込む
        /// </summary>
        /// <param name="tr"></param>
        public void Read(TextReader tr)
        {
            // Reading stops when the stream runs out or when a line, trimmed and lower-cased,
            // equals endTag exactly, so endTag can only match if it is written in lower case.
            while (tr.Peek() > -1)
            {
                string line = tr.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    var lowerLine = line.Trim().ToLower();
                    if (this.endTag.Equals(lowerLine))
                    {
                        break;
                    }
                    // The line is passed on untrimmed; empty lines never reach the loader.
                    Api.LoadSettingParams(this, line, this.GetType().ToString() + " Read");
                }
            }

        }

        /// <summary>
        /// 書き出す時の開始タグを定義する
        /// </summary>
        protected abstract string beginTag { get; }

        /// <summary>
        /// 書き込むときの終了タグを定義する
        /// </summary>
        protected abstract string endTag { get; }
    }
}
