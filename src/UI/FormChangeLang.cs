/*
 * Lets the user pick a display language from a drop-down and confirm it behind a restart warning.
 * On load the combo box is filled from LanroviaUIResourceManager and preselects the current
 * language. The selection handler keeps OK enabled only for a different language. OK stores the
 * choice only after the user answers Yes. The caller reads Language once DialogResult is OK.
 */
using System;
using System.Windows.Forms;

namespace Lanrovia.Common.UI
{
    /// <summary>
    /// 言語変更のための画面。
    /// </summary>
    public partial class FormChangeLang : Form
    {
        /// <summary>
        /// 選択した言語を取得する。
        /// </summary>
        public string Language
        {
            get { return language; }
        }
        /// <summary>
        /// Stays empty unless OK is confirmed, so after Cancel or closing the window it is still
        /// "". It holds the displayed language expression taken from the combo box, not the raw
        /// setting from EnumLanguageSettings.
        /// </summary>
        string language = "";

        public FormChangeLang()
        {
            InitializeComponent();
        }

        //////////////////////////ここからイベント処理///////////////////////////

        private void FormChangeLang_Load(object sender, EventArgs e)
        {
            //UIで選択されている言語へリソースを読み替える。
            LanroviaUIResourceManager.ReplaceControlText(this);

            // DropDownList stops free typing, so SelectedItem is always one of the listed
            // expressions or null.
            cbLang.DropDownStyle = ComboBoxStyle.DropDownList;
            //使用可能な言語を取得してコンボボックスに詰めていく。
            foreach (string langKey in LanroviaUIResourceManager.EnumLanguageSettings())
            {
                cbLang.Items.Add(LanroviaUIResourceManager.GetLanguageExpression(langKey));
            }
            //現在の設定を選択しておく。
            cbLang.SelectedItem = LanroviaUIResourceManager.CurrentLanguageExpression;
        }

        private void bOK_Click(object sender, EventArgs e)
        {

            string needReboot = LanroviaUIResourceManager.GetText("OMP_FormChangeLang_NeedReboot");
            string question = LanroviaUIResourceManager.GetText("OMP_FormChangeLang_QEnd");

            // Answering No leaves the dialog open with the selection unchanged.
            DialogResult res = MessageBox.Show(this, needReboot + "\r\n" + question, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (res == DialogResult.Yes)
            {
                language = cbLang.SelectedItem.ToString();
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Setting SelectedItem on load also runs this handler, so OK starts disabled while the
        /// current language is selected.
        /// </summary>
        private void cbLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            //未選択だったらOKできない。
            if (cbLang.SelectedItem == null)
            {
                bOK.Enabled = false;
                return;
            }
            //現在と同じだったらOKできない。
            if (LanroviaUIResourceManager.CurrentLanguageExpression.Equals(cbLang.SelectedItem.ToString()))
            {
                bOK.Enabled = false;
                return;
            }
            bOK.Enabled = true;
        }
    }
}
