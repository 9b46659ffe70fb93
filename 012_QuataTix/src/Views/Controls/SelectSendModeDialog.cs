using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The send-mode choice: send to all, choose recipients, or cancel.
    /// </summary>
    public sealed partial class SelectSendModeDialog : UserControl
    {
        public SelectSendModeDialog()
        {
            InitializeComponent();
        }
    }
}
