using DravoNia.UI.Lite;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The note selection pages: the course groups and the notes, each item opened by a click, with Back and Cancel;
    /// a teacher's own courses deleted, and the notes renamed, copied and deleted, where the dialog allows editing.
    /// </summary>
    public sealed partial class SelectNoteView : UserControl
    {
        public SelectNoteView()
        {
            InitializeComponent();
            // The dialog's CanEdit reaches the proxy in the resources, which the pages' templates reach.
            BindingOperations.SetBinding(CanEdit, BooleanProxy.ValueProperty, new Binding { Source = this, Path = new PropertyPath("DataContext.CanEdit") });
        }
    }
}
