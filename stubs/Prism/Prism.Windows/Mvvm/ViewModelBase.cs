// Stands in for Prism for Windows (Prism.Windows.Mvvm.ViewModelBase), which is not served.
using System.Collections.Generic;
using Prism.Mvvm;
using Prism.Windows.Navigation;

namespace Prism.Windows.Mvvm
{
    public abstract class ViewModelBase : BindableBase
    {
        /// <summary>Called when the navigation service has shown this view model's page.</summary>
        public virtual void OnNavigatedTo(NavigatedToEventArgs e, Dictionary<string, object> viewModelState)
        {
        }

        /// <summary>Called when the page is left, or when the application is suspended.</summary>
        public virtual void OnNavigatingFrom(NavigatingFromEventArgs e, Dictionary<string, object> viewModelState, bool suspending)
        {
        }
    }
}
