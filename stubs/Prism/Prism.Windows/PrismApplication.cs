// Stands in for Prism for Windows (Prism.Windows.PrismApplication), which is not served.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Prism.Windows.AppModel;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.UI.ApplicationSettings;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Prism.Windows
{
    /// <summary>
    /// The application's base. On the first launch it makes the window's root frame with its
    /// navigation and session state services, runs OnInitializeAsync, then
    /// OnLaunchApplicationAsync, and activates the window. Page token T shows the page
    /// N.Views.TPage, N being the application type's namespace.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        protected PrismApplication()
        {
            ViewModelLocator.ViewModelFactory = Resolve;
            Suspending += OnSuspending;
        }

        protected INavigationService NavigationService { get; private set; }

        /// <summary>True while the application is being suspended.</summary>
        public bool IsSuspending { get; private set; }

        protected ISessionStateService SessionStateService { get; private set; }

        protected abstract Task OnLaunchApplicationAsync(LaunchActivatedEventArgs args);

        protected virtual Task OnInitializeAsync(IActivatedEventArgs args)
        {
            return Task.CompletedTask;
        }

        /// <summary>Makes an object of the type, such as a page's view model.</summary>
        protected virtual object Resolve(Type type)
        {
            return Activator.CreateInstance(type);
        }

        /// <summary>The commands shown in the settings pane.</summary>
        protected virtual IList<SettingsCommand> GetSettingsCommands()
        {
            return new List<SettingsCommand>();
        }

        protected override async void OnLaunched(LaunchActivatedEventArgs args)
        {
            if (Window.Current.Content == null)
            {
                var frame = new Frame();
                SessionStateService = new SessionStateService();
                NavigationService = new FrameNavigationService(frame, GetPageType, SessionStateService);
                Window.Current.Content = frame;
                SettingsPane.GetForCurrentView().CommandsRequested += OnCommandsRequested;

                await OnInitializeAsync(args);
                await OnLaunchApplicationAsync(args);
            }
            Window.Current.Activate();
        }

        Type GetPageType(string pageToken)
        {
            var appType = GetType();
            var pageTypeName = appType.Namespace + ".Views." + pageToken + "Page";
            var pageType = appType.GetTypeInfo().Assembly.GetType(pageTypeName);
            if (pageType == null)
            {
                throw new ArgumentException("Page type not found. (" + pageTypeName + ")", nameof(pageToken));
            }
            return pageType;
        }

        void OnCommandsRequested(SettingsPane sender, SettingsPaneCommandsRequestedEventArgs args)
        {
            foreach (var command in GetSettingsCommands())
            {
                args.Request.ApplicationCommands.Add(command);
            }
        }

        void OnSuspending(object sender, SuspendingEventArgs e)
        {
            IsSuspending = true;
            try
            {
                (NavigationService as FrameNavigationService)?.Suspending();
            }
            finally
            {
                IsSuspending = false;
            }
        }
    }
}
