// Does what the UWP XAML compiler would generate for MaterialBoxDialog.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup and finding each field.
namespace QuataTix.Views.Controls
{
    partial class MaterialBoxDialog : global::Windows.UI.Xaml.Controls.UserControl
    {
        private global::DravoNia.UI.Lite.BooleanOr IsRenamingOrMoving;
        private global::DravoNia.UI.Lite.BooleanOr IsCopyingOrDeleting;
        private global::DravoNia.UI.Lite.BooleanOr IsEditing;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/MaterialBoxDialog.xaml"));
            IsRenamingOrMoving = (global::DravoNia.UI.Lite.BooleanOr)this.FindName("IsRenamingOrMoving");
            IsCopyingOrDeleting = (global::DravoNia.UI.Lite.BooleanOr)this.FindName("IsCopyingOrDeleting");
            IsEditing = (global::DravoNia.UI.Lite.BooleanOr)this.FindName("IsEditing");
        }
    }
}
