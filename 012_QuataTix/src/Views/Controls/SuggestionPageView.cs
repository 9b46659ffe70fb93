using QuataTix.ViewModels.Common;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The page that takes a name in a search box, with its suggestions and OK.
    /// </summary>
    public sealed partial class SuggestionPageView : UserControl
    {
        public SuggestionPageView()
        {
            InitializeComponent();
        }

        private void SuggestionBox_SuggestionsRequested(SearchBox sender, SearchBoxSuggestionsRequestedEventArgs args)
        {
            (DataContext as ISuggestionPageViewModel)?.ProvideSuggestion(args);
        }
    }
}
