using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Shows the signed-in user's profile
    /// (IUserProfileControlViewModel, its DataContext) with sign out and the support and service status links.
    /// </summary>
    public sealed partial class UserProfileControl : UserControl
    {
        public UserProfileControl()
        {
            InitializeComponent();
        }
    }
}
