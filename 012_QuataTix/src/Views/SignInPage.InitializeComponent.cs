// Does what the UWP XAML compiler would generate for SignInPage.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views
{
    partial class SignInPage : global::Prism.Windows.Mvvm.SessionStateAwarePage
    {
        private global::Windows.UI.Xaml.Controls.TextBox DomainTextBox;
        private global::Windows.UI.Xaml.Controls.TextBox LocalPartTextBox;
        private global::Windows.UI.Xaml.Controls.PasswordBox PasswordBox;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/SignInPage.xaml"));
            DomainTextBox = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("DomainTextBox");
            LocalPartTextBox = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("LocalPartTextBox");
            PasswordBox = (global::Windows.UI.Xaml.Controls.PasswordBox)this.FindName("PasswordBox");
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("SignInButton_OnClickSource")).Click += SignInButton_OnClick;
        }
    }
}
