using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// Not in the first commit; the app's XAML type info creates it. The submission headlines, each opened by a click, with Close.
    /// </summary>
    public sealed partial class SelectSubmissionDialog : UserControl
    {
        public SelectSubmissionDialog()
        {
            InitializeComponent();
        }
    }
}
