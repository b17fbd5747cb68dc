/*
 * Base control for movie writer settings panels, which report a changed setting through the
 * SettingUpdated event.
 */
using System;

using System.Windows.Forms;

namespace Torsavia.Movie
{
    /// <summary>
    /// ムービー設定コントロールのスーパークラス
    /// </summary>
    public class TorsaviaMovieWriterSettingCtrl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// 設定が更新された際のイベントハンドラ
        /// </summary>
        public event EventHandler SettingUpdated;
        
        /// <summary>
        /// Subclasses call this after a setting changes; it does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void OnSettingUpdated(){
            if(SettingUpdated != null){
                SettingUpdated(this,EventArgs.Empty);
            }
        }
    }
}
