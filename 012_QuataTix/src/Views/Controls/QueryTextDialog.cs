using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The query-text dialog: its title, message and text box, with OK and Cancel.
    /// </summary>
    public sealed partial class QueryTextDialog : UserControl
    {
        public QueryTextDialog()
        {
            InitializeComponent();
        }
    }
}
