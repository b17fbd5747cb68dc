using System.Drawing;
using System.Windows.Forms;

namespace Lanrovia.Common.UI
{
    /// <summary>
    /// A page shown under a tab of the owner form.
    /// </summary>
    public interface ILanroviaTabContainer
    {
        string TabTitle { get; set; }
        RectangleF TabRegion { get; set; }
        TabState CurrentTabState { get; set; }
        bool IsTabHovered { get; set; }
        void TabActivate(SizeF clientSize);
        void TabDisactivate(SizeF clientSize);
        void OnTabContainerResized(SizeF clientSize);
        Control TabUserControl { get; }
    }

    /// <summary>
    /// The form that owns the tabs; the application makes it.
    /// </summary>
    public interface ILanroviaTabOwner
    {
    }

    public enum TabState
    {
        Normal,
        Selected,
        Disabled,
    }

    public struct VRMPermissionInfo
    {
        public string allowedUserName;
        public string violentUssageName;
        public string sexualUssageName;
        public string commercialUssageName;
        public string otherPermissionUrl;
    }

    public struct VRMLicenseInfo
    {
        public string licenseName;
        public string otherLicenseUrl;
    }
}
