using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The query-text dialog for a password: its title, message and password box, with OK and Cancel.
    /// </summary>
    public sealed partial class PasswordInputBox : UserControl
    {
        public PasswordInputBox()
        {
            InitializeComponent();
        }
    }
}
