using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Its plainest form: a user control that shows the view model given as its DataContext through the templates of its host.
    /// </summary>
    public sealed class ListPageContentView : UserControl
    {
    }
}
