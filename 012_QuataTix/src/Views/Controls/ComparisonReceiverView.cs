using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Shows the documents of a comparison (IComparisonReceiverViewViewModel) while it is showing, in a grid of its column count.
    /// </summary>
    public sealed partial class ComparisonReceiverView : UserControl
    {
        public ComparisonReceiverView()
        {
            InitializeComponent();
        }
    }
}
