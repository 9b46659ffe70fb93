// Stands in for Prism for Windows (Prism.Windows.Mvvm.SessionStateAwarePage), which is not served.
using Prism.Commands;
using Windows.UI.Xaml.Controls;

namespace Prism.Windows.Mvvm
{
    /// <summary>The base of the app's pages; their view models get their state from the navigation service.</summary>
    public class SessionStateAwarePage : Page
    {
        public SessionStateAwarePage()
        {
            GoBackCommand = new DelegateCommand(() => Frame.GoBack(), () => Frame != null && Frame.CanGoBack);
        }

        /// <summary>The narrowest width the page lays itself out for.</summary>
        public int MinimalLayoutWidth { get; set; }

        /// <summary>Goes back to the previous page of the frame.</summary>
        public DelegateCommand GoBackCommand { get; set; }
    }
}
