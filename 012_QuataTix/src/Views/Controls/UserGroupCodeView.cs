using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The user group's name, code and member count, with Close.
    /// </summary>
    public sealed partial class UserGroupCodeView : UserControl
    {
        public UserGroupCodeView()
        {
            InitializeComponent();
        }
    }
}
