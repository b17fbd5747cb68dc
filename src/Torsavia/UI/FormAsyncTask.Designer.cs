namespace Torsavia.UI
{
    partial class FormAsyncTask
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.lProgressMessage = new System.Windows.Forms.Label();
            this.progBar = new System.Windows.Forms.ProgressBar();
            this.timerPolling = new System.Windows.Forms.Timer(this.components);
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lProgressMessage
            // 
            this.lProgressMessage.ForeColor = System.Drawing.Color.White;
            this.lProgressMessage.Location = new System.Drawing.Point(12, 9);
            this.lProgressMessage.Name = "lProgressMessage";
            this.lProgressMessage.Size = new System.Drawing.Size(357, 21);
            this.lProgressMessage.TabIndex = 3;
            this.lProgressMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progBar
            // 
            this.progBar.Location = new System.Drawing.Point(12, 33);
            this.progBar.MarqueeAnimationSpeed = 50;
            this.progBar.Name = "progBar";
            this.progBar.Size = new System.Drawing.Size(357, 23);
            this.progBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progBar.TabIndex = 2;
            // 
            // timerPolling
            // 
            this.timerPolling.Interval = 20;
            this.timerPolling.Tick += new System.EventHandler(this.timerPolling_Tick);
            // 
            // bCancel
            // 
            this.bCancel.Location = new System.Drawing.Point(294, 62);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 4;
            this.bCancel.Text = "中断";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // FormAsyncTask
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.ClientSize = new System.Drawing.Size(381, 93);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.lProgressMessage);
            this.Controls.Add(this.progBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormAsyncTask";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormAsyncTask";
            this.Load += new System.EventHandler(this.FormAsyncTask_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormAsyncTask_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAsyncTask_FormClosing);
            this.Resize += new System.EventHandler(this.FormAsyncTask_Resize);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lProgressMessage;
        private System.Windows.Forms.ProgressBar progBar;
        private System.Windows.Forms.Timer timerPolling;
        private System.Windows.Forms.Button bCancel;
    }
}
