// Stands in for Prism for Windows (Prism.Windows.Mvvm.SessionStateAwarePage), which is not served.
using Windows.UI.Xaml.Controls;

namespace Prism.Windows.Mvvm
{
    /// <summary>The base of the app's pages; their view models get their state from the navigation service.</summary>
    public class SessionStateAwarePage : Page
    {
    }
}
