// Does what the UWP XAML compiler would generate for SelectNoteView.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup and finding each field.
namespace QuataTix.Views.Controls
{
    partial class SelectNoteView : global::Windows.UI.Xaml.Controls.UserControl
    {
        private global::DravoNia.UI.Lite.BooleanProxy CanEdit;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/SelectNoteView.xaml"));
            CanEdit = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("CanEdit");
        }
    }
}
