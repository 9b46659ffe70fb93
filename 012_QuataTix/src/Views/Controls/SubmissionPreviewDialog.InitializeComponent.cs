// Does what the UWP XAML compiler would generate for SubmissionPreviewDialog.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views.Controls
{
    partial class SubmissionPreviewDialog : global::Windows.UI.Xaml.Controls.UserControl
    {
        private global::DravoNia.UI.Lite.DoubleProxy BottomPaddingProxy;
        private global::DravoNia.UI.Lite.DoubleProxy BottomPaddingForPlayerProxy;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/SubmissionPreviewDialog.xaml"));
            BottomPaddingProxy = (global::DravoNia.UI.Lite.DoubleProxy)this.FindName("BottomPaddingProxy");
            BottomPaddingForPlayerProxy = (global::DravoNia.UI.Lite.DoubleProxy)this.FindName("BottomPaddingForPlayerProxy");
            ((global::Windows.UI.Xaml.Controls.GridView)this.FindName("Documents")).ContainerContentChanging += Documents_ContainerContentChanging;
        }

        // The tiles' check boxes stand in the item template, whose events the compiler connects as each tile is made:
        // each tile's check box is attached here as its container is filled, once however often the container is reused.
        private void Documents_ContainerContentChanging(global::Windows.UI.Xaml.Controls.ListViewBase sender, global::Windows.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
        {
            var selectionCheckBox = (args.ItemContainer.ContentTemplateRoot as global::Windows.UI.Xaml.FrameworkElement)?.FindName("SelectionCheckBox") as global::Windows.UI.Xaml.Controls.CheckBox;
            if (selectionCheckBox == null) return;
            selectionCheckBox.Checked -= SelectionCheckBox_Checked;
            selectionCheckBox.Checked += SelectionCheckBox_Checked;
            selectionCheckBox.Unchecked -= SelectionCheckBox_Unchecked;
            selectionCheckBox.Unchecked += SelectionCheckBox_Unchecked;
        }
    }
}
