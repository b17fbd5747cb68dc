/*
 * Stores one key binding as a base key plus exact Shift, Alt and Ctrl flags, and tests key events
 * against it.
 */
using System.Windows.Forms;

namespace Lanrovia.Common
{
    /// <summary>
    /// キーのセッティングを格納しておく構造体
    /// KeyMapDialog用
    /// </summary>

    /// <summary>
    /// キーのマップ情報を保持するためのアレ
    /// </summary>
    public struct KeyMapData
    {
        public Keys Key;                /// Shift,Alt,Ctrlを除いた場合のキー
        public bool Shift;              //Shift情報
        public bool Alt;                //Alt情報
        public bool Ctrl;               //Ctrl情報

        public KeyMapData(Keys key, bool shift, bool alt, bool ctrl)
        {
            this.Key = key;
            this.Shift = shift;
            this.Ctrl = ctrl;
            this.Alt = alt;
        }

        /// <summary>
        /// Every modifier must match exactly, so a binding with Shift false is not triggered when
        /// Shift is held with the same key.
        /// </summary>
        public bool IsCheck(PreviewKeyDownEventArgs e)
        {
            return ((e.KeyCode == Key) && (e.Shift == Shift) && (e.Alt == Alt) && (e.Control == Ctrl));
        }
    }
}
