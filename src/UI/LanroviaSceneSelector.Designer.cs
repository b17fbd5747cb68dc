namespace Lanrovia.Common.UI
{
    partial class LanroviaSceneSelector
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.PictureBox picMainScreen;
        private System.Windows.Forms.VScrollBar vScroll;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.picMainScreen = new System.Windows.Forms.PictureBox();
            this.vScroll = new System.Windows.Forms.VScrollBar();
            ((System.ComponentModel.ISupportInitialize)(this.picMainScreen)).BeginInit();
            this.SuspendLayout();
            // 
            // picMainScreen
            // 
            this.picMainScreen.BackColor = System.Drawing.Color.White;
            this.picMainScreen.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.picMainScreen.Location = new System.Drawing.Point(0, 0);
            this.picMainScreen.Name = "picMainScreen";
            this.picMainScreen.Size = new System.Drawing.Size(311, 239);
            this.picMainScreen.TabIndex = 0;
            this.picMainScreen.TabStop = false;
            this.picMainScreen.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.picMainScreen_MouseDoubleClick);
            this.picMainScreen.MouseClick += new System.Windows.Forms.MouseEventHandler(this.picMainScreen_MouseClick);
            this.picMainScreen.Paint += new System.Windows.Forms.PaintEventHandler(this.picMainScreen_Paint);
            // 
            // vScroll
            // 
            this.vScroll.Location = new System.Drawing.Point(375, 0);
            this.vScroll.Name = "vScroll";
            this.vScroll.Size = new System.Drawing.Size(17, 80);
            this.vScroll.TabIndex = 1;
            this.vScroll.ValueChanged += new System.EventHandler(this.vScroll_ValueChanged);
            this.vScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScroll_Scroll);
            // 
            // LanroviaSceneSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.vScroll);
            this.Controls.Add(this.picMainScreen);
            this.Name = "LanroviaSceneSelector";
            this.Size = new System.Drawing.Size(392, 310);
            this.Load += new System.EventHandler(this.LanroviaSceneSelector_Load);
            this.Resize += new System.EventHandler(this.LanroviaSceneSelector_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.picMainScreen)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
