// Stands in for Prism for Windows (Prism.Windows.Navigation.INavigationService, FrameNavigationService), which is not served.
using System;
using System.Collections.Generic;
using Prism.Windows.AppModel;
using Prism.Windows.Mvvm;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Prism.Windows.Navigation
{
    public interface INavigationService
    {
        /// <summary>Shows the page of the token, with the parameter.</summary>
        bool Navigate(string pageToken, object parameter);

        /// <summary>Empties the back stack.</summary>
        void ClearHistory();
    }

    /// <summary>
    /// Navigates the root frame by page token and tells the view models of the pages coming and
    /// going, handing each the state kept for its place in the frame's history.
    /// </summary>
    public class FrameNavigationService : INavigationService
    {
        readonly Frame _frame;
        readonly Func<string, Type> _navigationResolver;
        readonly ISessionStateService _sessionStateService;

        public FrameNavigationService(Frame frame, Func<string, Type> navigationResolver, ISessionStateService sessionStateService)
        {
            _frame = frame;
            _navigationResolver = navigationResolver;
            _sessionStateService = sessionStateService;
            _frame.Navigating += (sender, e) => NavigateFromCurrentViewModel(false);
            _frame.Navigated += (sender, e) => NavigateToCurrentViewModel(e.NavigationMode == NavigationMode.New);
        }

        /// <summary>The view model of the page shown.</summary>
        object Current => (_frame.Content as FrameworkElement)?.DataContext;

        public bool Navigate(string pageToken, object parameter)
        {
            return _frame.Navigate(_navigationResolver(pageToken), parameter);
        }

        public void ClearHistory()
        {
            _frame.BackStack.Clear();
        }

        /// <summary>Tells the current view model that the application is being suspended.</summary>
        internal void Suspending()
        {
            NavigateFromCurrentViewModel(true);
        }

        void NavigateFromCurrentViewModel(bool suspending)
        {
            var viewModel = Current as ViewModelBase;
            viewModel?.OnNavigatingFrom(new NavigatingFromEventArgs(), GetViewModelState(false), suspending);
        }

        void NavigateToCurrentViewModel(bool fresh)
        {
            var viewModel = Current as ViewModelBase;
            viewModel?.OnNavigatedTo(new NavigatedToEventArgs(), GetViewModelState(fresh));
        }

        Dictionary<string, object> GetViewModelState(bool fresh)
        {
            var key = "ViewModel-" + _frame.BackStackDepth;
            var sessionState = _sessionStateService.SessionState;
            object state;
            if (fresh || !sessionState.TryGetValue(key, out state))
            {
                sessionState[key] = state = new Dictionary<string, object>();
            }
            return (Dictionary<string, object>)state;
        }
    }
}
