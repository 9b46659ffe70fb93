// Does what the UWP XAML compiler would generate for SuggestionPageView.xaml, which no compiler builds on Linux:
// the named field, and InitializeComponent loading the markup, finding the field and attaching its event.
namespace QuataTix.Views.Controls
{
    partial class SuggestionPageView : global::Windows.UI.Xaml.Controls.UserControl
    {
        private global::Windows.UI.Xaml.Controls.SearchBox SuggestionBox;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/SuggestionPageView.xaml"));
            SuggestionBox = (global::Windows.UI.Xaml.Controls.SearchBox)this.FindName("SuggestionBox");
            SuggestionBox.SuggestionsRequested += SuggestionBox_SuggestionsRequested;
        }
    }
}
