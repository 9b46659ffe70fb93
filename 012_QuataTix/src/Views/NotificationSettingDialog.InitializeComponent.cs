// Does what the UWP XAML compiler would generate for NotificationSettingDialog.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views
{
    partial class NotificationSettingDialog : global::Windows.UI.Xaml.Controls.UserControl
    {
        private global::DravoNia.UI.Lite.BooleanAnd CanEditDetails;
        private global::Windows.UI.Xaml.Controls.Button ShowDetailButton;
        private global::Windows.UI.Xaml.Controls.Border DetailPanel;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/NotificationSettingDialog.xaml"));
            CanEditDetails = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("CanEditDetails");
            ShowDetailButton = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ShowDetailButton");
            DetailPanel = (global::Windows.UI.Xaml.Controls.Border)this.FindName("DetailPanel");
            ShowDetailButton.Click += ShowDetailButton_Click;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("HideDetailButton_ClickSource")).Click += HideDetailButton_Click;
        }
    }
}
