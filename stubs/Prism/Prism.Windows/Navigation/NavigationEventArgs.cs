// Stands in for Prism for Windows (Prism.Windows.Navigation.NavigatedToEventArgs, NavigatingFromEventArgs), which is not served.
using Windows.UI.Xaml.Navigation;

namespace Prism.Windows.Navigation
{
    public class NavigatedToEventArgs
    {
        public NavigationMode NavigationMode { get; set; }

        public object Parameter { get; set; }
    }

    public class NavigatingFromEventArgs
    {
        public NavigationMode NavigationMode { get; set; }
    }
}
