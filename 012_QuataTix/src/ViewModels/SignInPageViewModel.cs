/*
 * Runs the sign-in page: it signs in with a credential, starts sign-up through either a trial
 * school entry dialog or an external sign-up page, and leaves for a reset view when a reset event
 * arrives. Three ProcessState objects track busy state: one guards sign-in and reset handling, one
 * guards the sign-up command, and one marks progress and is shared with the trial entry view
 * model. Both sign-in and sign-up first run the client date check and throw SignInException if it
 * fails. The reset subscription is made on navigation to the page and released on navigation away.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Events;
using QuataTix.Events.Reset;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.ViewModels.Trial;
using Prism.Events;
using Prism.Windows.AppModel;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;
using Windows.System;

namespace QuataTix.ViewModels
{
    public sealed class SignInPageViewModel : ViewModelBase, ISignInPageViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IResourceLoader _resourceLoader;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly ISignInService _signInService;
        private readonly IServerInformationRepository _serverInformationRepository;
        private readonly IClientDateTimeChecker _clientDateTimeChecker;
        private Credential _credential;
        private readonly ProcessState _processState;
        private readonly ProcessState _dialogState;
        private readonly ProcessState _showProgressState;
        private readonly TrialSchoolEntryViewViewModel _trialSchoolEntryViewViewModel;
        private readonly ResetTaskEvent _resetTaskEvent;
        private SubscriptionToken _resetTaskEventSubscriptionToken;

        public SignInPageViewModel(IAppPackageInformationService appPackageInformationService, INavigationService navigationService, IEventAggregator eventAggregator, IResourceLoader resourceLoader, IExceptionHandlingService exceptionHandlingService, IMessageDialogService messageDialogService, ISafeCommandFactory safeCommandFactory, ISignInService signInService, IServerInformationRepository serverInformationRepository, IClientDateTimeChecker clientDateTimeChecker)
        {
            Log.InfoFormat(Log.Current(), "[ctor]{0} Version:{1}", appPackageInformationService.GetAppDisplayName(), appPackageInformationService.GetVersionString());
            AppVersionString = appPackageInformationService.GetVersionString();
            _navigationService = navigationService;
            _resourceLoader = resourceLoader;
            _exceptionHandlingService = exceptionHandlingService;
            _signInService = signInService;
            _serverInformationRepository = serverInformationRepository;
            _clientDateTimeChecker = clientDateTimeChecker;
            _processState = new ProcessState();
            _dialogState = new ProcessState();
            _showProgressState = new ProcessState();
            _resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();
            // The sign-in command is built on this composite of the sign-in state and the progress
            // state instead of on _processState alone.
            var compositeProcessState = new ProgressProcessState(_processState, ShowProgressState);
            // The trial view model gets the same _showProgressState instance, so progress it
            // reports shows through ShowProgressState here.
            _trialSchoolEntryViewViewModel = new TrialSchoolEntryViewViewModel(safeCommandFactory, resourceLoader, messageDialogService, signInService, _showProgressState);

            SignInCommand = safeCommandFactory.FromAsyncHandler<Credential>(compositeProcessState, SignInAsync);
            LaunchSignUpPageCommand = safeCommandFactory.FromAsyncHandler(_dialogState, LaunchSignUpPageAsync);
            // The starting Credential comes from the sign-in service's ResetCredential, so the
            // page opens with whatever that call returns.
            var defaultCredential = signInService.ResetCredential();
            Credential = defaultCredential;
        }

        public override void OnNavigatingFrom(NavigatingFromEventArgs e, Dictionary<string, object> viewModelState, bool suspending)
        {
            // When suspending, the subscription is kept so reset events still arrive after resume.
            // OnNavigatedTo subscribes only when the token is null, so the kept token is not
            // subscribed twice.
            if (!suspending)
            {
                if (_resetTaskEventSubscriptionToken != null)
                {
                    _resetTaskEventSubscriptionToken.Dispose();
                    // Clearing the token lets OnNavigatedTo subscribe again on the next visit.
                    _resetTaskEventSubscriptionToken = null;
                }
            }
            base.OnNavigatingFrom(e, viewModelState, suspending);
        }

        public override void OnNavigatedTo(NavigatedToEventArgs e, Dictionary<string, object> viewModelState)
        {
            base.OnNavigatedTo(e, viewModelState);
            if (_resetTaskEventSubscriptionToken == null)
            {
                _resetTaskEventSubscriptionToken = _resetTaskEvent.Subscribe(OnResetTaskEvent);
            }
        }

        /// <summary>
        /// This is async void because it is an event callback that nothing awaits, so every
        /// exception must be caught here and passed to the exception handling service.
        /// </summary>
        private async void OnResetTaskEvent(Payload obj)
        {
            try
            {
                // If a sign-in or another reset already holds _processState, the event is dropped,
                // not queued.
                if (_processState.IsProcessing)
                {
                    return;
                }
                using (_processState.BeginProcessing())
                {
                    // Any open trial entry dialog is aborted first so it is not left over the
                    // Reset view.
                    await _trialSchoolEntryViewViewModel.AbortDialogAsync();
                    _navigationService.Navigate("Reset", null);
                    // History is cleared after navigating, so going back cannot return to the
                    // sign-in page.
                    _navigationService.ClearHistory();
                }
            }
            catch (Exception exception)
            {
                _exceptionHandlingService.HandleException(exception);
            }
        }

        public Credential Credential
        {
            get { return _credential; }
            private set { SetProperty(ref _credential, value); }
        }

        public IAsyncCommand<Credential> SignInCommand { get; }

        private async Task SignInAsync(Credential credential)
        {
            // The date is checked before the server is contacted. A false result ends sign-in with
            // a localized SignInException.
            var result = await _clientDateTimeChecker.CheckAsync();
            if (!result)
            {
                throw new SignInException(_resourceLoader.GetString("Code_IncorrectSystemDate"));
            }
            var signedInUser = await _signInService.SignInAsync(credential, CancellationToken.None);
            // Generic users go to the Impersonate view and all others go to Desktop.
            string viewName = signedInUser.IsGenericUser ? "Impersonate" : "Desktop";
            _navigationService.Navigate(viewName, null);
            _navigationService.ClearHistory();
        }

        public ProcessState ProcessState
        {
            get { return _processState; }
        }

        public ICommand LaunchSignUpPageCommand { get; }

        public ITrialSchoolEntryViewViewModel TrialSchoolEntryViewViewModel
        {
            get { return _trialSchoolEntryViewViewModel; }
        }

        public ProcessState ShowProgressState
        {
            get { return _showProgressState; }
        }

        public ProcessState DialogState
        {
            get { return _dialogState; }
        }

        public string AppVersionString { get; }

        private async Task LaunchSignUpPageAsync()
        {
            var clientChecked = await _clientDateTimeChecker.CheckAsync();
            if (!clientChecked)
            {
                throw new SignInException(_resourceLoader.GetString("Code_IncorrectSystemDate"));
            }
            ServerCapabilities capabilities;
            // Progress is shown only while the capability query runs, not while the dialog is
            // open.
            using (ShowProgressState.BeginProcessing())
            {
                capabilities = await _signInService.QueryServerCapabilitiesAsync(CancellationToken.None);
            }
            if (capabilities.IsTrialSchoolEntrySupported)
            {
                var result = await _trialSchoolEntryViewViewModel.ShowAsync();
                // A cancelled dialog ends the command quietly, without signing in.
                if (result.IsCancelled)
                {
                    return;
                }
                // Credential is set from the dialog result before signing in, so the page holds
                // the entered data even if sign-in then throws.
                Credential = result.Data;
                using (ShowProgressState.BeginProcessing())
                {
                    // SignInAsync is called directly rather than through SignInCommand, so
                    // _processState is not entered here. The call runs under the progress state
                    // and under the sign-up command's dialog state.
                    await SignInAsync(Credential);
                }
            }
            else
            {
                using (ShowProgressState.BeginProcessing())
                {
                    // The sign-up address is the localized relative path resolved against the
                    // server's frontend URI, using Uri's base-and-relative constructor.
                    await Launcher.LaunchUriAsync(new Uri(_serverInformationRepository.GetServerInformation().FrontendUri, _resourceLoader.GetString("Code_SignUpRelativeUri")));
                }
            }
        }
    }
}
