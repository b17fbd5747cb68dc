namespace PririVel.UIControl2D
{
    partial class HSliderBar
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
            this.SuspendLayout();
            // 
            // HSliderBar
            // 
            this.Name = "HSliderBar";
            this.Size = new System.Drawing.Size(226, 31);
            this.ResumeLayout(false);
        }
    }
}
