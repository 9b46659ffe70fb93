using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// Not in the first commit; the app's XAML type info creates it. The user group's name, code and member count, with Close.
    /// </summary>
    public sealed partial class UserGroupCodeView : UserControl
    {
        public UserGroupCodeView()
        {
            InitializeComponent();
        }
    }
}
