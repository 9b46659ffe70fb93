using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The quick login confirmation: its title and message, with OK and Cancel.
    /// </summary>
    public sealed partial class QuickLoginConfirmDialog : UserControl
    {
        public QuickLoginConfirmDialog()
        {
            InitializeComponent();
        }
    }
}
