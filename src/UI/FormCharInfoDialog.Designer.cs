using System.ComponentModel;
using System.Windows.Forms;

namespace Lanrovia.Common.UI
{
    public partial class FormCharInfoDialog : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pbThumbnail = new System.Windows.Forms.PictureBox();
            this.lTitle = new System.Windows.Forms.Label();
            this.lVersion = new System.Windows.Forms.Label();
            this.lCopyright = new System.Windows.Forms.Label();
            this.lAuthor = new System.Windows.Forms.Label();
            this.lRef = new System.Windows.Forms.Label();
            this.tabExtra = new System.Windows.Forms.TabControl();
            this.tabDesc = new System.Windows.Forms.TabPage();
            this.tDesc = new System.Windows.Forms.TextBox();
            this.tabPermission = new System.Windows.Forms.TabPage();
            this.llOtherPermission = new System.Windows.Forms.LinkLabel();
            this.lvPermission = new System.Windows.Forms.ListView();
            this.chPermission = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.tabLicense = new System.Windows.Forms.TabPage();
            this.llLicense = new System.Windows.Forms.LinkLabel();
            this.lLicenseType = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).BeginInit();
            this.tabExtra.SuspendLayout();
            this.tabDesc.SuspendLayout();
            this.tabPermission.SuspendLayout();
            this.tabLicense.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbThumbnail
            // 
            this.pbThumbnail.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pbThumbnail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbThumbnail.Location = new System.Drawing.Point(12, 12);
            this.pbThumbnail.Name = "pbThumbnail";
            this.pbThumbnail.Size = new System.Drawing.Size(128, 128);
            this.pbThumbnail.TabIndex = 0;
            this.pbThumbnail.TabStop = false;
            // 
            // lTitle
            // 
            this.lTitle.Font = new System.Drawing.Font("MS UI Gothic", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lTitle.Location = new System.Drawing.Point(146, 12);
            this.lTitle.Name = "lTitle";
            this.lTitle.Size = new System.Drawing.Size(313, 93);
            this.lTitle.TabIndex = 1;
            this.lTitle.Text = "lTitle";
            this.lTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lVersion
            // 
            this.lVersion.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lVersion.Location = new System.Drawing.Point(146, 118);
            this.lVersion.Name = "lVersion";
            this.lVersion.Size = new System.Drawing.Size(313, 22);
            this.lVersion.TabIndex = 2;
            this.lVersion.Text = "Version";
            this.lVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lCopyright
            // 
            this.lCopyright.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lCopyright.Location = new System.Drawing.Point(12, 143);
            this.lCopyright.Name = "lCopyright";
            this.lCopyright.Size = new System.Drawing.Size(447, 22);
            this.lCopyright.TabIndex = 3;
            this.lCopyright.Text = "Copyright";
            this.lCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lAuthor
            // 
            this.lAuthor.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lAuthor.Location = new System.Drawing.Point(12, 165);
            this.lAuthor.Name = "lAuthor";
            this.lAuthor.Size = new System.Drawing.Size(447, 22);
            this.lAuthor.TabIndex = 4;
            this.lAuthor.Text = "Author";
            this.lAuthor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lRef
            // 
            this.lRef.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lRef.Location = new System.Drawing.Point(12, 187);
            this.lRef.Name = "lRef";
            this.lRef.Size = new System.Drawing.Size(447, 22);
            this.lRef.TabIndex = 5;
            this.lRef.Text = "Reference";
            this.lRef.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabExtra
            // 
            this.tabExtra.Controls.Add(this.tabDesc);
            this.tabExtra.Controls.Add(this.tabPermission);
            this.tabExtra.Controls.Add(this.tabLicense);
            this.tabExtra.Location = new System.Drawing.Point(12, 212);
            this.tabExtra.Name = "tabExtra";
            this.tabExtra.SelectedIndex = 0;
            this.tabExtra.Size = new System.Drawing.Size(447, 194);
            this.tabExtra.TabIndex = 6;
            // 
            // tabDesc
            // 
            this.tabDesc.Controls.Add(this.tDesc);
            this.tabDesc.Location = new System.Drawing.Point(4, 22);
            this.tabDesc.Name = "tabDesc";
            this.tabDesc.Padding = new System.Windows.Forms.Padding(3);
            this.tabDesc.Size = new System.Drawing.Size(439, 168);
            this.tabDesc.TabIndex = 0;
            this.tabDesc.Text = "Description";
            this.tabDesc.UseVisualStyleBackColor = true;
            // 
            // tDesc
            // 
            this.tDesc.BackColor = System.Drawing.Color.White;
            this.tDesc.Location = new System.Drawing.Point(6, 6);
            this.tDesc.Multiline = true;
            this.tDesc.Name = "tDesc";
            this.tDesc.ReadOnly = true;
            this.tDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tDesc.Size = new System.Drawing.Size(427, 156);
            this.tDesc.TabIndex = 0;
            // 
            // tabPermission
            // 
            this.tabPermission.Controls.Add(this.llOtherPermission);
            this.tabPermission.Controls.Add(this.lvPermission);
            this.tabPermission.Location = new System.Drawing.Point(4, 22);
            this.tabPermission.Name = "tabPermission";
            this.tabPermission.Padding = new System.Windows.Forms.Padding(3);
            this.tabPermission.Size = new System.Drawing.Size(439, 168);
            this.tabPermission.TabIndex = 1;
            this.tabPermission.Text = "Permission";
            this.tabPermission.UseVisualStyleBackColor = true;
            // 
            // llOtherPermission
            // 
            this.llOtherPermission.AutoSize = true;
            this.llOtherPermission.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.llOtherPermission.Location = new System.Drawing.Point(10, 144);
            this.llOtherPermission.Name = "llOtherPermission";
            this.llOtherPermission.Size = new System.Drawing.Size(119, 12);
            this.llOtherPermission.TabIndex = 1;
            this.llOtherPermission.TabStop = true;
            this.llOtherPermission.Text = "Other Permission URL";
            this.llOtherPermission.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llOtherPermission_LinkClicked);
            // 
            // lvPermission
            // 
            this.lvPermission.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chPermission,
            this.columnHeader2});
            this.lvPermission.Location = new System.Drawing.Point(6, 6);
            this.lvPermission.Name = "lvPermission";
            this.lvPermission.Size = new System.Drawing.Size(427, 126);
            this.lvPermission.TabIndex = 0;
            this.lvPermission.UseCompatibleStateImageBehavior = false;
            this.lvPermission.View = System.Windows.Forms.View.Details;
            // 
            // chPermission
            // 
            this.chPermission.Text = "Permission";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "  ";
            this.columnHeader2.Width = 89;
            // 
            // tabLicense
            // 
            this.tabLicense.Controls.Add(this.llLicense);
            this.tabLicense.Controls.Add(this.lLicenseType);
            this.tabLicense.Location = new System.Drawing.Point(4, 22);
            this.tabLicense.Name = "tabLicense";
            this.tabLicense.Size = new System.Drawing.Size(439, 168);
            this.tabLicense.TabIndex = 2;
            this.tabLicense.Text = "License";
            this.tabLicense.UseVisualStyleBackColor = true;
            // 
            // llLicense
            // 
            this.llLicense.AutoSize = true;
            this.llLicense.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.llLicense.Location = new System.Drawing.Point(15, 42);
            this.llLicense.Name = "llLicense";
            this.llLicense.Size = new System.Drawing.Size(102, 12);
            this.llLicense.TabIndex = 2;
            this.llLicense.TabStop = true;
            this.llLicense.Text = "Other License URL";
            this.llLicense.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llLicense_LinkClicked);
            // 
            // lLicenseType
            // 
            this.lLicenseType.AutoSize = true;
            this.lLicenseType.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lLicenseType.Location = new System.Drawing.Point(14, 14);
            this.lLicenseType.Name = "lLicenseType";
            this.lLicenseType.Size = new System.Drawing.Size(88, 15);
            this.lLicenseType.TabIndex = 0;
            this.lLicenseType.Text = "LicenseType";
            // 
            // FormCharInfoDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(471, 418);
            this.Controls.Add(this.tabExtra);
            this.Controls.Add(this.lRef);
            this.Controls.Add(this.lAuthor);
            this.Controls.Add(this.lCopyright);
            this.Controls.Add(this.lVersion);
            this.Controls.Add(this.lTitle);
            this.Controls.Add(this.pbThumbnail);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FormCharInfoDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Character Info.";
            this.Load += new System.EventHandler(this.FormCharInfoDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).EndInit();
            this.tabExtra.ResumeLayout(false);
            this.tabDesc.ResumeLayout(false);
            this.tabDesc.PerformLayout();
            this.tabPermission.ResumeLayout(false);
            this.tabPermission.PerformLayout();
            this.tabLicense.ResumeLayout(false);
            this.tabLicense.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private PictureBox pbThumbnail;
        private Label lTitle;
        private Label lVersion;
        private Label lCopyright;
        private Label lAuthor;
        private Label lRef;
        private TabControl tabExtra;
        private TabPage tabDesc;
        private TabPage tabPermission;
        private TextBox tDesc;
        private ListView lvPermission;
        private ColumnHeader chPermission;
        private ColumnHeader columnHeader2;
        private TabPage tabLicense;
        private LinkLabel llOtherPermission;
        private Label lLicenseType;
        private LinkLabel llLicense;
    }
}
