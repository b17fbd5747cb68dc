/*
 * Shows usage warnings for a list of content objects. There is one row per object, with its name,
 * thumbnail and a read-only warning message in the current language. The constructor builds each
 * row as an ObjectWarningContainer. It places the row with LayoutControl, adds the row's three
 * controls to the form and steps down by the row height plus 5 pixels. The OK button is then moved
 * below the last row and the client height is set to fit. OK simply closes the dialog with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Lanrovia.Common.DataManager;

namespace Lanrovia.Common.UI
{
    /// <summary>
    /// 警告を表示するダイアログ。
    /// </summary>
    public partial class FormWarningDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// オブジェクトコンテナのリスト
        /// </summary>
        List<ObjectWarningContainer> objeContainers = new List<ObjectWarningContainer>();
        
        public FormWarningDialog(List<ILanroviaContentObject> objs)
        {
            InitializeComponent();
            LanroviaUIResourceManager.ReplaceControlText(this);
            // Each row is 84 pixels high, which matches LayoutControl: 18 pixels for the name plus
            // a 66-pixel thumbnail. The row is inset 10 pixels on each side of the client width.
            Rectangle rect = new Rectangle(10, 10, ClientSize.Width - 20, 84);
            foreach (ILanroviaContentObject mco in objs)
            {
                ObjectWarningContainer owc = new ObjectWarningContainer(mco);
                owc.LayoutControl(rect);
                this.Controls.Add(owc.lContentName);
                this.Controls.Add(owc.PbThumnail);
                this.Controls.Add(owc.tbMessage);
                objeContainers.Add(owc);
                //四角を移動
                rect.Y += rect.Height + 5;
            }
            // After the loop rect.Y sits one full step below the last row. Subtracting only the
            // height leaves Bottom 5 pixels under the last row, so OK lands 15 pixels below it.
            // With an empty list, rect.Y becomes 10 - 84 = -74, Bottom is 10 and OK sits at 20.
            rect.Y -= rect.Height;
            bOK.Top = rect.Bottom + 10;
            ClientSize = new Size(ClientSize.Width, bOK.Bottom + 10);
            
        }
        
        //////////////////////////ここからイベント処理///////////////////////////
        
        private void FormWarningDialog_Load(object sender, EventArgs e)
        {
        }
        
        private void bOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
    
    /// <summary>
    /// Owns the three controls for one content row. They are created and filled in the constructor
    /// and positioned only by LayoutControl. The form must add them to its Controls for them to
    /// appear.
    /// </summary>
    class ObjectWarningContainer
    {
        /// <summary>
        /// 出力したいコンテンツ。
        /// </summary>
        public ILanroviaContentObject Content;
        /// <summary>
        /// サムネイル
        /// </summary>
        public PictureBox PbThumnail = new PictureBox();
        /// <summary>
        /// 本文
        /// </summary>
        public TextBox tbMessage = new TextBox();
        /// <summary>
        /// コンテンツ名のラベル
        /// </summary>
        public Label lContentName = new Label();
        
        public ObjectWarningContainer(ILanroviaContentObject content)
        {
            Content = content;
            //半端なサイズサムネイルだから66
            PbThumnail.Size = new System.Drawing.Size(66, 66);
            PbThumnail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            PbThumnail.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            //テキストボックスの設定
            tbMessage.ReadOnly = true;
            tbMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            tbMessage.Multiline = true;
            tbMessage.BackColor = System.Drawing.Color.White;
            
            PbThumnail.BackgroundImage = content.ThumbnailBitmap;
            lContentName.AutoSize = true;
            //コンテンツ名
            lContentName.Text = content.ContentName;
            // The message is fetched once for the language current at construction, so a later
            // language change does not update it.
            tbMessage.Text = content.GetOutputWarningMessage(LanroviaUIResourceManager.CurrentLanguageID);
        }
        
        /// <summary>
        /// コントロールをレイアウトする。
        /// </summary>
        public void LayoutControl(Rectangle rect)
        {
            lContentName.Location = new System.Drawing.Point(rect.X, rect.Y);
            PbThumnail.Location = new System.Drawing.Point(rect.X, rect.Y + 18);
            tbMessage.Location = new System.Drawing.Point(PbThumnail.Right + 10, PbThumnail.Top);
            // The text box reaches the row's right edge. With X 10 and a width of 478, the
            // thumbnail ends at 76, the text box starts at 86 and is 402 wide.
            tbMessage.Size = new System.Drawing.Size(rect.Right - tbMessage.Left, PbThumnail.Height);
        }
    }
}
