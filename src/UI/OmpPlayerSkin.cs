/*
 * Holds the player's skin: text and panel colours with fixed defaults, and one public Bitmap field
 * per button state, image or FPS digit. Both constructors defer to SkinBase, and the second passes
 * the caller's setting file name together with the fixed name "player.tsv". GetImage lets callers
 * fetch any of these bitmaps by field name at run time. The field names are therefore part of the
 * contract, and renaming one breaks every lookup that still uses the old string.
 */
using System.Windows.Forms;
using System.Drawing;


namespace Lanrovia.Common.UI
{
    public class OmpPlayerSkin : SkinBase
    {
        /// <summary>
        /// FromArgb with three components sets alpha to 255, so this colour is fully opaque.
        /// </summary>
        public Color PlayerTextColor = Color.FromArgb(0x66, 0xCC, 0xFF);

        /// <summary>
        /// Field initializers run before the SkinBase constructor body. Anything that constructor
        /// assigns to these fields therefore replaces the defaults rather than being overwritten by
        /// them.
        /// </summary>
        public Color LeftPanelBorderColor = Color.Gray;
        public Color LeftPanelBackColor = Color.Gray;
        public Color LeftPanelTopColor = Color.Gray;
        public Color LeftPanelBottomColor = Color.Gray;
        public Color LeftPanelSelectedBackColor = Color.Gray;
        public Color LeftPanelListTextColor = Color.Blue;
        public Color LeftPanelListSelectedTextColor = Color.White;
        public Color LeftPanelListDisableTextColor = Color.Gray;
        public Color LeftPanelTextColor = Color.White;

        public Color RightPanelBorderColor = Color.Gray;
        public Color RightPanelBackColor = Color.Gray;
        public Color RightPanelCharaTopColor = Color.Gray;
        public Color RightPanelStageTopColor = Color.Gray;
        public Color RightPanelTextColor = Color.White;

        public Color ObjectPanelBottomColor = Color.Gray;
        public Color ObjectPanelTextColor = Color.White;

        #region Images
        /// <summary>
        /// Every Bitmap field starts null and nothing in this class assigns one, so GetImage
        /// returns null for any image that was never set.
        /// </summary>
        public Bitmap PlayerBackGroundImage;

        public Bitmap PrevButtonImage;
        public Bitmap PrevButtonHoverImage;
        public Bitmap PrevButtonGrayImage;

        public Bitmap NextButtonImage;
        public Bitmap NextButtonHoverImage;
        public Bitmap NextButtonGrayImage;

        public Bitmap PauseButtonImage;
        public Bitmap PauseButtonHoverImage;
        public Bitmap PauseButtonGrayImage;

        public Bitmap StopButtonImage;
        public Bitmap StopButtonHoverImage;
        public Bitmap StopButtonGrayImage;

        public Bitmap PlayButtonImage;
        public Bitmap PlayButtonHoverImage;
        public Bitmap PlayButtonGrayImage;

        /// <summary>
        /// The camera button is the only one that has a Down image in addition to its normal, hover
        /// and gray images.
        /// </summary>
        public Bitmap CameraButtonImage;
        public Bitmap CameraButtonHoverImage;
        public Bitmap CameraButtonDownImage;
        public Bitmap CameraButtonGrayImage;

        public Bitmap ReDesignDanceButtonImage;
        public Bitmap ReDesignDanceButtonHoverImage;
        public Bitmap ReDesignDanceButtonGrayImage;

        public Bitmap FullScreenButtonImage;
        public Bitmap FullScreenButtonHoverImage;
        public Bitmap FullScreenButtonGrayImage;

        public Bitmap ViewSettingButtonImage;
        public Bitmap ViewSettingButtonHoverImage;
        public Bitmap ViewSettingButtonGrayImage;

        /// <summary>
        /// The play-mode and volume images come only in normal and hover pairs, with no gray
        /// variant.
        /// </summary>
        public Bitmap PlayModeButtonNormalImage;
        public Bitmap PlayModeButtonNormalHoverImage;

        public Bitmap PlayModeButtonSingleRepeatImage;
        public Bitmap PlayModeButtonSingleRepeatHoverImage;

        public Bitmap PlayModeButtonAllRepeatImage;
        public Bitmap PlayModeButtonAllRepeatHoverImage;

        public Bitmap PlayModeButtonShuffleImage;
        public Bitmap PlayModeButtonShuffleHoverImage;

        public Bitmap VolumeMuteImage;
        public Bitmap VolumeMuteHoverImage;

        public Bitmap VolumeActiveImage;
        /// <summary>
        /// GetImage matches names exactly, so this field must be requested as
        /// "VolumeActivesHoverImage".
        /// </summary>
        public Bitmap VolumeActivesHoverImage;

        public Bitmap VolumeBarImage;
        public Bitmap VolumeBarDisableImage;

        public Bitmap VolumeTabImage;
        public Bitmap VolumeTabHoverImage;

        public Bitmap SeekBarImage;
        public Bitmap SeekBarDisableImage;

        public Bitmap SeekTabImage;
        public Bitmap SeekTabHoverImage;

        public Bitmap ScrollBarBackImage;
        public Bitmap ScrollBarTabImage;

        public Bitmap OpenButtonImage;
        public Bitmap OpenButtonHoverImage;
        public Bitmap OpenButtonGrayImage;

        public Bitmap SaveButtonImage;
        public Bitmap SaveButtonHoverImage;
        public Bitmap SaveButtonGrayImage;

        public Bitmap MovieButtonImage;
        public Bitmap MovieButtonHoverImage;
        public Bitmap MovieButtonGrayImage;

        public Bitmap LeftPanelImage;
        public Bitmap LeftPanelHoverImage;

        public Bitmap RightPanelImage;
        public Bitmap RightPanelHoverImage;

        public Bitmap ThumbnailBorderImage;
        public Bitmap ThumbnailSelectedBorderImage;

        public Bitmap PlusButtonImage;
        public Bitmap PlusButtonHoverImage;
        public Bitmap PlusButtonGrayImage;

        public Bitmap MinusButtonImage;
        public Bitmap MinusButtonHoverImage;
        public Bitmap MinusButtonGrayImage;

        public Bitmap PanelSettingButtonImage;
        public Bitmap PanelSettingButtonHoverImage;
        public Bitmap PanelSettingButtonGrayImage;

        public Bitmap MakeStageButtonImage;
        public Bitmap MakeStageButtonHoverImage;
        public Bitmap MakeStageButtonGrayImage;

        public Bitmap FpsImage;

        /// <summary>
        /// There is one image per decimal digit; a caller can get digit 7 by building the name
        /// "FpsNumber" + 7 + "Image" for GetImage.
        /// </summary>
        public Bitmap FpsNumber0Image;
        public Bitmap FpsNumber1Image;
        public Bitmap FpsNumber2Image;
        public Bitmap FpsNumber3Image;
        public Bitmap FpsNumber4Image;
        public Bitmap FpsNumber5Image;
        public Bitmap FpsNumber6Image;
        public Bitmap FpsNumber7Image;
        public Bitmap FpsNumber8Image;
        public Bitmap FpsNumber9Image;
        #endregion

        public OmpPlayerSkin() : base() { }

        public OmpPlayerSkin(string settingFileName)
            : base(settingFileName, "player.tsv")
        {

        }

        /// <summary>
        /// Works only on public fields. Type.GetField with just a name searches public members
        /// case-sensitively, so properties, private members and misspelled names all give null.
        /// </summary>
        public Bitmap GetImage(string fieldName)
        {
            var field = this.GetType().GetField(fieldName);
            if (field == null) return null;

            // A field of another type, such as GetImage("PlayerTextColor"), fails the as cast and
            // yields null rather than throwing.
            return field.GetValue(this) as Bitmap;
        }
    }
}
