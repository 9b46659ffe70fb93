// Stands in for Prism for Windows (Prism.Windows.Navigation.NavigatedToEventArgs, NavigatingFromEventArgs), which is not served.
namespace Prism.Windows.Navigation
{
    public class NavigatedToEventArgs
    {
    }

    public class NavigatingFromEventArgs
    {
    }
}
