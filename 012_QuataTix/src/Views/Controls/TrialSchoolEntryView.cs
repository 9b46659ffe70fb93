using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The trial school entry wizard: the entry's fields on its pages, the country and state pickers, and the wizard's buttons.
    /// </summary>
    public sealed partial class TrialSchoolEntryView : UserControl
    {
        public TrialSchoolEntryView()
        {
            InitializeComponent();
        }
    }
}
