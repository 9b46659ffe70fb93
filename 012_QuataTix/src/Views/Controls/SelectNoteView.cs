using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// Not in the first commit; the app's XAML type info creates it. The note selection pages: the course groups and the notes, each item opened by a click, with Back and Cancel.
    /// </summary>
    public sealed partial class SelectNoteView : UserControl
    {
        public SelectNoteView()
        {
            InitializeComponent();
        }
    }
}
