using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Shows the print task's progress
    /// (IPrintProgressViewViewModel, its DataContext) while a print task runs.
    /// </summary>
    public sealed partial class PrintProgressView : UserControl
    {
        public PrintProgressView()
        {
            InitializeComponent();
        }
    }
}
