using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. While the sharer waits for the class (IScreenSharingStatusViewViewModel), shows how many are ready and lets them share without waiting.
    /// </summary>
    public sealed partial class ScreenSharingStatusView : UserControl
    {
        public ScreenSharingStatusView()
        {
            InitializeComponent();
        }
    }
}
