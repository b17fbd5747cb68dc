/*
 * Base class for a tab page that has no control of its own but uses a CtWmControl passed in at
 * construction. The tab title, region, state and hover flag are plain stored values. The
 * lifecycle, Render and mouse methods are empty virtuals that subclasses override to draw on that
 * control and react to input through it.
 */
using System.Windows.Forms;
using System.Drawing;

using CTUtilCLR;


namespace Lanrovia.Common.UI
{
    /// <summary>
    /// LanroviaPageNavigator によって内部的に管理される1つのページに該当するコンテナです。
    /// このサブクラスを LanroviaPageNavigator に追加することで、多重ページ表示可能なページナビゲーションとして
    /// 複数のページが操作できます。
    /// </summary>
    public class LanroviaTabContainerWithCommonCanvas : ILanroviaTabContainer {

        #region メンバ変数

        private string title;
        private RectangleF tabRegion;
        private TabState currentTabState;
        private bool isHovered;

        /// <summary>
        /// Protected so subclasses can draw through it; the constructor stores whatever reference
        /// it is given, null included, without checking.
        /// </summary>
        protected CtWmControl wmControl;

        #endregion


        #region プロパティ

        /// <summary>
        /// These four properties are kept per instance, even when several pages share one drawing
        /// control.
        /// </summary>
        public string TabTitle {
            get { return title; }
            set { title = value; }
        }

        public RectangleF TabRegion {
            get { return tabRegion; }
            set { tabRegion = value; }
        }

        /// <summary>
        /// Assigning the state has no side effects; activation happens only through TabActivate and
        /// TabDisactivate.
        /// </summary>
        public TabState CurrentTabState {
            get { return currentTabState; }
            set { currentTabState = value; }
        }

        public bool IsTabHovered {
            get { return isHovered; }
            set { isHovered = value; }
        }

        #endregion


        #region ライフサイクル

        /// <summary>
        /// Pages built on the same CtWmControl all refer to that single instance, so they share its
        /// state.
        /// </summary>
        public LanroviaTabContainerWithCommonCanvas(CtWmControl ctrl)
        {
            wmControl = ctrl;
        }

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
        /// マネージャーによって専有されている LanroviaESControl の描画メソッドがオーバーライドするために使用します。
        /// </summary>
        public virtual void Render() {
        }

        /// <summary>
        /// マネージャーによって専有されている LanroviaESControl のマウスイベントメソッドがオーバーライドするために使用します。
        /// </summary>
        public virtual void OnMouseDown(MouseEventArgs e) {
        }

        /// <summary>
        /// マネージャーによって専有されている LanroviaESControl のマウスイベントメソッドがオーバーライドするために使用します。
        /// </summary>
        public virtual void OnMouseMove(MouseEventArgs e) {
        }

        /// <summary>
        /// マネージャーによって専有されている LanroviaESControl のマウスイベントメソッドがオーバーライドするために使用します。
        /// </summary>
        public virtual void OnMouseUp(MouseEventArgs e) {
        }

        /// <summary>
        /// マネージャーによって専有されている LanroviaESControl のマウスイベントメソッドがオーバーライドするために使用します。
        /// </summary>
        public virtual void OnMouseWheel(MouseEventArgs e) {
        }

        /// <summary>
        /// デフォルトでは独立したコントロールを使用できないため null を返します。
        /// このコンテナが Common Canvas を使用しない場合は、UserControl などを返してください。
        /// </summary>
        public virtual Control TabUserControl {
            get {
                return null;
            }
        }

        #endregion
    }

}
