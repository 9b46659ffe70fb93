using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The teacher quick login dialog: the teachers to sign in as, with reload and cancel.
    /// </summary>
    public sealed partial class TeacherQuickLoginDialog : UserControl
    {
        public TeacherQuickLoginDialog()
        {
            InitializeComponent();
        }
    }
}
