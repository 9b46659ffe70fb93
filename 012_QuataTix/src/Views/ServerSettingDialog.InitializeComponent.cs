// Does what the UWP XAML compiler would generate for ServerSettingDialog.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views
{
    partial class ServerSettingDialog : global::Windows.UI.Xaml.Controls.UserControl
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/ServerSettingDialog.xaml"));
        }
    }
}
