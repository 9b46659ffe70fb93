using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The recipient list, grouped, each user checked or not, with select all, Send and Cancel.
    /// </summary>
    public sealed partial class SendToDialog : UserControl
    {
        public SendToDialog()
        {
            InitializeComponent();
        }
    }
}
