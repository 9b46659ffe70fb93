using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The submission headlines, each opened by a click, with Close.
    /// </summary>
    public sealed partial class SelectSubmissionDialog : UserControl
    {
        public SelectSubmissionDialog()
        {
            InitializeComponent();
        }
    }
}
