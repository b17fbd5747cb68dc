/*
 * Gives ILanroviaTabContainer a plain implementation: the tab title, region, state and hover flag
 * are stored in fields with no side effects. The lifecycle methods are empty virtuals for
 * subclasses to override.
 */
using System.Windows.Forms;
using System.Drawing;

using CTUtilCLR;


namespace Lanrovia.Common.UI
{
    /// <summary>
    /// タブコンテナ管理インターフェース。
    /// このインターフェースを適用することで、LanroviaTabPageの内部で操作可能なタブ管理コントロールとして
    /// 動作する。
    /// タブコントロールにアタッチして使用すると、そのタブが選択された際のアクティベーション/非アクティベーション
    /// 処理が自動で行われる。
    /// </summary>
    public class LanroviaTabContainer : ILanroviaTabContainer {

        #region メンバ変数

        private string title;
        private RectangleF tabRegion;
        private TabState currentTabState;
        private bool isHovered;

        private Control control;

        #endregion

        #region プロパティ

        public string TabTitle {
            get {
                return title;
            }
            set {
                title = value;
            }
        }

        /// <summary>
        /// The region is stored as given; nothing here checks it or updates it when the size
        /// changes.
        /// </summary>
        public RectangleF TabRegion {
            get {
                return tabRegion;
            }
            set {
                tabRegion = value;
            }
        }

        /// <summary>
        /// Setting the state does not call TabActivate or TabDisactivate; those are separate calls.
        /// </summary>
        public TabState CurrentTabState {
            get {
                return currentTabState;
            }
            set {
                currentTabState = value;
            }
        }

        public bool IsTabHovered {
            get {
                return isHovered;
            }
            set {
                isHovered = value;
            }
        }

        #endregion

        #region ライフサイクル

        /// <summary>
        /// コンテナがアクティベートされた際に実行される処理を定義します。
        /// 通常は情報の更新処理などを起こします。
        /// </summary>
        /// <param name="clientSize">操作ユーザー領域のサイズ。</param>
        public virtual void TabActivate(SizeF clientSize) {
        }

        /// <summary>
        /// コンテナが非アクティブ化された際に実行される処理を定義します。
        /// </summary>
        /// <param name="clientSize">操作ユーザー領域のサイズ。</param>
        public virtual void TabDisactivate(SizeF clientSize) {
        }

        /// <summary>
        /// コンテナサイズが変更された際に実行される処理を定義します。
        /// </summary>
        public virtual void OnTabContainerResized(SizeF clientSize) {
        }

        /// <summary>
        /// The private control field is never assigned in this class, so this property returns null
        /// unless a subclass overrides it to supply its control.
        /// </summary>
        public virtual Control TabUserControl {
            get {
                return control;
            }
        }

        #endregion
    }

}
