// Does what the UWP XAML compiler would generate for DrawPaletteView.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views.Controls
{
    partial class DrawPaletteView : global::Windows.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// InitializeComponent sets these from the loaded markup; before that call they are null.
        /// </summary>
        private global::Windows.UI.Xaml.Controls.ListBox ToolListBox;
        private global::Windows.UI.Xaml.Controls.Canvas VerticalSepalatorCanvas;
        private global::Windows.UI.Xaml.Controls.ListBox WidthListBox;
        private global::Windows.UI.Xaml.Controls.Canvas HorizontalSepalatorCanvas;
        private global::QuataTix.Views.Controls.GridListBox ColorListBox;
        private bool _contentLoaded;

        /// <summary>
        /// Only the first call loads and hooks anything. All three list boxes are assigned before
        /// their SelectionChanged events are subscribed, since a null field would throw.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/DrawPaletteView.xaml"));
            ToolListBox = (global::Windows.UI.Xaml.Controls.ListBox)this.FindName("ToolListBox");
            VerticalSepalatorCanvas = (global::Windows.UI.Xaml.Controls.Canvas)this.FindName("VerticalSepalatorCanvas");
            WidthListBox = (global::Windows.UI.Xaml.Controls.ListBox)this.FindName("WidthListBox");
            HorizontalSepalatorCanvas = (global::Windows.UI.Xaml.Controls.Canvas)this.FindName("HorizontalSepalatorCanvas");
            ColorListBox = (global::QuataTix.Views.Controls.GridListBox)this.FindName("ColorListBox");
            ToolListBox.SelectionChanged += ToolListBox_OnSelectionChanged;
            WidthListBox.SelectionChanged += WidthListBox_OnSelectionChanged;
            ColorListBox.SelectionChanged += ColorListBox_OnSelectionChanged;
        }
    }
}
