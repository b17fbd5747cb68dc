using System.Drawing;
using Lanrovia.Common.CommonFormats;

namespace Lanrovia.Common.DataManager
{
    /// <summary>
    /// A content (file, folder or stage) listed in the content library.
    /// </summary>
    public interface ILanroviaContentObject
    {
        string ContentName { get; }
        string ContentFileName { get; }
        string ThumbnailFileName { get; }
        Bitmap ThumbnailBitmap { get; }
        bool IsRemovableContent { get; }
        bool IsHasOutputWarningMessage { get; }
        string GetOutputWarningMessage(MchaLanguageID langId);
    }

    public enum LanroviaContentObjectErrorState
    {
        OK,
    }

    public enum LanroviaContentLoadingState
    {
        NotLoaded,
        Loaded,
    }

    public enum PlayHistoryCategory
    {
        Song,
        PlayList,
    }

    /// <summary>
    /// Kinds of data blocks in an .omm file; stored as int.
    /// </summary>
    public enum OmmDataType
    {
        Option,
        Camera,
        Dance,
        Face,
        Beat,
    }

    public delegate void LanroviaPlayableObjectLoadFinishHandle(LanroviaPlayableObject obj);

    /// <summary>
    /// A scene that LanroviaSceneSelector shows by its thumbnail.
    /// </summary>
    public class LanroviaSceneState
    {
        public Image ThumnailImage { get; set; }
    }
}
