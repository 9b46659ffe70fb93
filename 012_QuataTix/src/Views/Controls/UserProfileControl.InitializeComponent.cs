// Does what the UWP XAML compiler would generate for UserProfileControl.xaml, which no compiler builds on Linux:
// InitializeComponent loading the markup.
namespace QuataTix.Views.Controls
{
    partial class UserProfileControl : global::Windows.UI.Xaml.Controls.UserControl
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/UserProfileControl.xaml"));
        }
    }
}
