/*
 * Skin settings for the tabbed owner form. They cover bitmaps for the tabs, web, settings, update
 * and information elements, text colours for each tab state, and a three-stop background gradient.
 * Every image starts null and every colour has a default, so the parameterless constructor gives a
 * usable skin that shows no images.
 */
using System.Drawing;

namespace Lanrovia.Common.UI
{
    /// <summary>
    /// タブ情報を載せているフォームのスキン。
    /// </summary>
    public class TabOwnerSkin : SkinBase
    {
        public Bitmap TabImage = null;
        public Bitmap TabHoveredImage = null;
        public Bitmap TabGrayImage = null;
        public Bitmap TabHoveredGrayImage = null;
        public Bitmap WebImage = null;
        public Bitmap WebHoverImage = null;
        //設定アイコン
        public Bitmap SettingImage = null;
        public Bitmap SettingHoverImage = null;
        //アップデートヒント
        public Bitmap UpdateIconImage = null;
        //通知された情報のタイトル
        public Bitmap InformationBgImage = null;

        public Color TabTextColor = Color.Black;
        public Color TabSelectedTextColor = Color.Wheat;
        public Color TabDisableTextColor = Color.Black;
        public Color TabHoveredTextColor = Color.Black;
        public Color TabHoveredSelectedTextColor = Color.Wheat;
        public Color TabHoveredDisableTextColor = Color.Black;

        /// <summary>
        /// The gradient darkens from 170 grey at the top through 130 to 50 at the bottom.
        /// </summary>
        public Color TabBackGradientTopColor = Color.FromArgb(170, 170, 170);
        public Color TabBackGradientMiddleColor = Color.FromArgb(130, 130, 130);
        public Color TabBackGradientBottomColor = Color.FromArgb(50, 50, 50);

        public TabOwnerSkin()
        {

        }

        /// <summary>
        /// Hands the file name and the fixed "tab.tsv" to SkinBase. Any field that SkinBase does
        /// not set keeps its default above.
        /// </summary>
        public TabOwnerSkin(string settingFileName) : base(settingFileName, "tab.tsv") { }
    }
}
