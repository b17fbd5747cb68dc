/*
 * Shows the details of one avatar, passed in as a CharacterInfo, in a fixed dialog. On load it
 * localises the control text, applies a font and fills the header labels. The Description,
 * Permission and License tabs are kept only when their data exists and are removed from the tab
 * control otherwise. The two link labels open the permission and license URLs through OpenWebLink.
 * That method passes on only absolute http or https addresses.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Lanrovia.Common.UI
{
    /// <summary>
    /// Plain data holder filled by the caller. A null VrmPermission or VrmLicense, or an empty or
    /// null Descriptions list, makes the dialog drop the matching tab.
    /// </summary>
    public class CharacterInfo
    {
        public string Name = "";
        public System.Drawing.Bitmap Thumbnail;
        public List<string> Copyrights = new List<string>();
        public string Version = "";
        public List<string> Descriptions = new List<string>();
        public string Author = "";
        public string Contact = "";
        public string Reference = "";
        public string ExtraText = "";
        public string FilePath = "";

        public Nullable<VRMPermissionInfo> VrmPermission;
        public Nullable<VRMLicenseInfo> VrmLicense;
    }

    public partial class FormCharInfoDialog : Form
    {
        /// <summary>
        /// VRMから取り出したデータ。
        /// </summary>
        CharacterInfo charInfo;

        public FormCharInfoDialog(CharacterInfo charInfo)
        {
            this.charInfo = charInfo;
            InitializeComponent();
        }

        //////////////////////////ここからイベント処理///////////////////////////

        private void FormCharInfoDialog_Load(object sender, EventArgs e)
        {
            //UIで選択されている言語へリソースを読み替える。
            LanroviaUIResourceManager.ReplaceControlText(this);
            // The designer sets the thumbnail layout to Stretch, so any bitmap size fills the 128
            // by 128 box.
            pbThumbnail.BackgroundImage = charInfo.Thumbnail;

            //表示に適したフォントを探す
            System.Drawing.FontFamily fontFamily = null;
            // The FontFamily constructor throws when the family is not installed, so the empty
            // catch leaves fontFamily null and the fallback below applies.
            try
            {
                fontFamily = new System.Drawing.FontFamily("Meiryo UI");
            }
            catch { }
            if (fontFamily == null)
            {
                fontFamily = System.Drawing.FontFamily.GenericSerif;
            }
            // Only the form's direct children get the new family, and each keeps its own size.
            // Controls inside the tabs inherit it from tabExtra unless they set their own font, as
            // lLicenseType does in the designer.
            foreach (Control c in this.Controls)
            {
                c.Font = new System.Drawing.Font(fontFamily, c.Font.Size);
            }
            

            lTitle.Text = charInfo.Name;
            if (string.IsNullOrEmpty(charInfo.Version))
            {
                lVersion.Text = "";
            }
            else
            {
                lVersion.Text = "Version: " + charInfo.Version;
            }

            lCopyright.Text = "";
            //コピーライトはカンマで区切って出力する。
            if (charInfo.Copyrights.Count > 0)
            {
                lCopyright.Text = "(c) ";
            }
            // Joins the entries with ", " after a single "(c) ", so ["A", "B"] becomes "(c) A, B".
            // With no entries the label stays empty.
            for (int i = 0; i < charInfo.Copyrights.Count; i++)
            {
                lCopyright.Text += charInfo.Copyrights[i];
                if (i < charInfo.Copyrights.Count - 1)
                {
                    lCopyright.Text += ", ";
                }
            }
            lAuthor.Text = "";
            if (string.IsNullOrEmpty(charInfo.Author))
            {
                lAuthor.Text = "";
            }
            else
            {
                lAuthor.Text = "Author: " + charInfo.Author;
            }
            // The contact is appended even when Author is empty. Author "X" with contact "y" gives
            // "Author: X (y)", and an empty author with contact "y" gives " (y)".
            if (!string.IsNullOrEmpty(charInfo.Contact))
            {
                lAuthor.Text += " (" + charInfo.Contact + ")";
            }
            lRef.Text = "";
            if (string.IsNullOrEmpty(charInfo.Reference))
            {
                lRef.Text = "";
            }
            else
            {
                lRef.Text = "Reference: " + charInfo.Reference;
            }

            tDesc.Text = "";
            if (charInfo.Descriptions != null)
            {
                if (charInfo.Descriptions.Count > 0)
                {
                    for (int i = 0; i < charInfo.Descriptions.Count; i++)
                    {
                        // Each entry ends with "\r\n", because the read-only multiline text box
                        // needs CRLF to break lines.
                        tDesc.Text += charInfo.Descriptions[i] + "\r\n";
                    }
                }
                else
                {
                    tabExtra.TabPages.Remove(tabDesc);
                }
            }
            else
            {
                tabExtra.TabPages.Remove(tabDesc);
            }

            if (charInfo.VrmPermission != null)
            {
                // Each row pairs a localised question with the permission value, and the value
                // also goes through GetText for translation.
                lvPermission.Items.Add(new ListViewItem(new string[] { 
                    LanroviaUIResourceManager.GetText("A person who can perform with this avatar"), 
                    LanroviaUIResourceManager.GetText(charInfo.VrmPermission.Value.allowedUserName) }));
                lvPermission.Items.Add(new ListViewItem(new string[] {
                    LanroviaUIResourceManager.GetText("Violent acts using this avatar"), 
                    LanroviaUIResourceManager.GetText(charInfo.VrmPermission.Value.violentUssageName) }));
                lvPermission.Items.Add(new ListViewItem(new string[] { 
                    LanroviaUIResourceManager.GetText("Sexuality acts using this avatar"), 
                    LanroviaUIResourceManager.GetText(charInfo.VrmPermission.Value.sexualUssageName) }));
                lvPermission.Items.Add(new ListViewItem(new string[] { 
                    LanroviaUIResourceManager.GetText("For commercial use"), 
                    LanroviaUIResourceManager.GetText(charInfo.VrmPermission.Value.commercialUssageName) }));
                // The columns take 70% and 25% of the list width. With the designer width of 427
                // that is 298 and 106 pixels, leaving some room for borders.
                chPermission.Width = (int)(lvPermission.Width * 0.7);
                columnHeader2.Width = (int)(lvPermission.Width * 0.25);
                if (string.IsNullOrEmpty(charInfo.VrmPermission.Value.otherPermissionUrl))
                {
                    llOtherPermission.Visible = false;
                }
            }
            else
            {
                tabExtra.TabPages.Remove(tabPermission);
            }

            if (charInfo.VrmLicense != null)
            {
                // Known license keys are turned into readable names by GetLicenseName, and any
                // other value is shown as it is.
                lLicenseType.Text = GetLicenseName(charInfo.VrmLicense.Value.licenseName);
                if (string.IsNullOrEmpty(charInfo.VrmLicense.Value.otherLicenseUrl))
                {
                    llLicense.Visible = false;
                }
            }
            else
            {
                tabExtra.TabPages.Remove(tabLicense);
            }
            this.BackColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// Any exception from opening the link is swallowed, so a failed browser launch leaves the
        /// dialog as it was.
        /// </summary>
        private void llOtherPermission_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //webリンク
            try
            {
                OpenWebLink(charInfo.VrmPermission.Value.otherPermissionUrl);
            }
            catch { }
        }

        private void llLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //webリンク
            try
            {
                OpenWebLink(charInfo.VrmLicense.Value.otherLicenseUrl);
            }
            catch { }
        }

        /// <summary>
        /// Silently ignores anything that is not an absolute http or https URI. Relative paths,
        /// file URIs and empty strings therefore never reach Process.Start, which opens the address
        /// through the shell.
        /// </summary>
        private static void OpenWebLink(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// The lookup is exact and case-sensitive. "CC_BY" becomes "Creative Commons CC BY
        /// License(CC_BY)", while "cc_by" or "Other" come back unchanged.
        /// </summary>
        private string GetLicenseName(string name)
        {
            //名前をきれいに変更する。
            Dictionary<string, string> licenseNames = new Dictionary<string, string>();
            licenseNames.Add("CC0", "Copyright wavier (CC0)");
            licenseNames.Add("CC_BY", "Creative Commons CC BY License(CC_BY)");
            licenseNames.Add("CC_BY_NC", "Creative Commons CC BY NC License(CC_BY_NC)");
            licenseNames.Add("CC_BY_SA", "Creative Commons CC BY SA License(CC_BY_SA)");
            licenseNames.Add("CC_BY_NC_SA", "Creative Commons CC BY NC SA License(CC_BY_NC_SA)");
            licenseNames.Add("CC_BY_ND", "Creative Commons CC BY ND License(CC_BY_ND)");
            licenseNames.Add("CC_BY_NC_ND", "Creative Commons CC BY NC ND License(CC_BY_NC_ND)");

            if (licenseNames.ContainsKey(name))
            {
                return licenseNames[name];
            }
            return name;
        }
    }
}
