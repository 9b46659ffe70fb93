using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The timeline entries, each opened by a click, with Close.
    /// </summary>
    public sealed partial class Timeline2Dialog : UserControl
    {
        public Timeline2Dialog()
        {
            InitializeComponent();
        }
    }
}
