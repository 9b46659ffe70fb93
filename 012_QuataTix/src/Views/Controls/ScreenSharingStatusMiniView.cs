using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The short form of ScreenSharingStatusView: ready count and progress while the sharer waits.
    /// </summary>
    public sealed partial class ScreenSharingStatusMiniView : UserControl
    {
        public ScreenSharingStatusMiniView()
        {
            InitializeComponent();
        }
    }
}
