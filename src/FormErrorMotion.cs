/*
 * Shows a modal message with an OK button and a check box that the caller reads back through
 * IsNextShow. The constructor stores the message, and the label receives it on Load. Relayout then
 * sizes the window around the auto-sized label and pins the button and check box to the bottom
 * edge.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torsavia.UI;

namespace Lanrovia.Common
{
    public class FormErrorMotion : Form
    {
        private string mesage;

        private System.ComponentModel.IContainer components = null;
        private Label msgLabel;
        private Button bOK;
        private CmCheckBox cbShowNext;

        public bool IsNextShow
        {
            get { return this.cbShowNext.Checked; }
            set { this.cbShowNext.Checked = value; }
        }

        public FormErrorMotion(string msg)
        {
             mesage = msg;
             InitializeComponent();
        }

        private void FormErrorMotion_Load(object sender, EventArgs e)
        {
            // The designer texts of the title and the check box serve as lookup keys for their
            // localized strings.
            Text            = UI.LanroviaUIResourceManager.GetText(Text);
            cbShowNext.Text = UI.LanroviaUIResourceManager.GetText(cbShowNext.Text);

            msgLabel.Text = mesage;
            
            Relayout();
        }

        public void Relayout()
        {
            // The width mirrors the label's left margin on the right, with a minimum of 200. For
            // example, a label at x 12 ending at 300 gives a width of 312.
            this.ClientSize = new Size(Math.Max(this.msgLabel.Right + this.msgLabel.Left, 200), this.msgLabel.Bottom + this.msgLabel.Top + this.bOK.Height + 15);
            this.bOK.Location = new Point(this.ClientSize.Width - this.bOK.Width - 10, this.ClientSize.Height - this.bOK.Height - 10);
            cbShowNext.Top = bOK.Top + 7;
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.msgLabel = new Label();
            this.bOK = new Button();
            this.cbShowNext = new CmCheckBox();
            this.SuspendLayout();
            // 
            // msgLabel
            // 
            this.msgLabel.AutoSize = true;
            this.msgLabel.Location = new Point(12, 9);
            this.msgLabel.Name = "msgLabel";
            this.msgLabel.Size = new Size(35, 12);
            this.msgLabel.TabIndex = 0;
            this.msgLabel.Text = "label1";
            // 
            // bOK
            // 
            this.bOK.Location = new Point(321, 84);
            this.bOK.Name = "bOK";
            this.bOK.Size = new Size(75, 23);
            this.bOK.TabIndex = 1;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += new EventHandler(this.bOK_Click);
            // 
            // cbShowNext
            // 
            this.cbShowNext.AutoSize = true;
            this.cbShowNext.Checked = true;
            this.cbShowNext.CheckState = CheckState.Checked;
            this.cbShowNext.DisableColor = Color.DimGray;
            this.cbShowNext.Location = new Point(14, 91);
            this.cbShowNext.Name = "cbShowNext";
            this.cbShowNext.Size = new Size(100, 16);
            this.cbShowNext.TabIndex = 5;
            this.cbShowNext.Text = "次回も表示する";
            this.cbShowNext.UseVisualStyleBackColor = true;
            // 
            // FormErrorMotion
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(408, 119);
            this.Controls.Add(this.cbShowNext);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.msgLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormErrorMotion";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "キャラミん";
            this.Load += new EventHandler(this.FormErrorMotion_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
} 
