using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The list pages of a page navigation dialog, each item opened by a click, with Back and Cancel.
    /// </summary>
    public sealed partial class ListPageNavigationView : UserControl
    {
        public ListPageNavigationView()
        {
            InitializeComponent();
        }
    }
}
