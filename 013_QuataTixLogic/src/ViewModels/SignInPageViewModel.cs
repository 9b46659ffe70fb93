/*
 * The sign-in page view model. At construction it logs the app version and resets the credential
 * through the sign-in service. Signing in first checks the client clock, then signs in, clears
 * navigation history and opens "Impersonate" for a generic user or "Desktop" otherwise. The
 * sign-up command queries server capabilities. If the server supports trial school entry, it shows
 * the trial dialog and signs in with the returned credential; otherwise it opens the sign-up web
 * page. A reset-event subscription is made on each navigation to the page and disposed when
 * leaving it without suspending.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.Reset;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services;
using QuataTix.Logic.ViewModels.Trial;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Mvvm.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.UI.Xaml.Navigation;
using Windows.System;

namespace QuataTix.Logic.ViewModels
{
    public sealed class SignInPageViewModel : ViewModel, ISignInPageViewModel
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

        public SignInPageViewModel(IAppPackageInformationService appPackageInformationService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IResourceLoader resourceLoader,
            IExceptionHandlingService exceptionHandlingService,
            IMessageDialogService messageDialogService,
            ISafeCommandFactory safeCommandFactory,
            ISignInService signInService,
            IServerInformationRepository serverInformationRepository,
            IClientDateTimeChecker clientDateTimeChecker)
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

            // This must come after _showProgressState is assigned, because the ShowProgressState
            // getter returns that field; reading it earlier would pass null. The sign-in command
            // runs under this combined state over _processState and the progress state. The trial
            // dialog gets the same _showProgressState.
            var progressProcessState = new ProgressProcessState(_processState, ShowProgressState);
            _trialSchoolEntryViewViewModel = new TrialSchoolEntryViewViewModel(safeCommandFactory, resourceLoader, messageDialogService, signInService, _showProgressState);
            SignInCommand = safeCommandFactory.FromAsyncHandler<Credential>(progressProcessState, SignInAsync);
            LaunchSignUpPageCommand = safeCommandFactory.FromAsyncHandler(_dialogState, LaunchSignUpPageAsync);

            // The credential is taken from ResetCredential, so every new page starts from the
            // service's reset value.
            var credential = signInService.ResetCredential();
            Credential = credential;
        }

        public override void OnNavigatedFrom(Dictionary<string, object> viewModelState, bool suspending)
        {
            // On suspension the subscription is kept; otherwise it is disposed and nulled, so the
            // next OnNavigatedTo subscribes afresh.
            if (!suspending && _resetTaskEventSubscriptionToken != null)
            {
                _resetTaskEventSubscriptionToken.Dispose();
                _resetTaskEventSubscriptionToken = null;
            }
            base.OnNavigatedFrom(viewModelState, suspending);
        }

        public override void OnNavigatedTo(object navigationParameter, NavigationMode navigationMode, Dictionary<string, object> viewModelState)
        {
            base.OnNavigatedTo(navigationParameter, navigationMode, viewModelState);
            _resetTaskEventSubscriptionToken = _resetTaskEvent.Subscribe(OnResetTaskEvent);
        }

        /// <summary>
        /// An async void event handler has no caller to observe its exceptions, so every failure is
        /// caught here and passed to the exception handling service.
        /// </summary>
        private async void OnResetTaskEvent(Payload obj)
        {
            try
            {
                // A reset is ignored while _processState is busy. That covers a reset already in
                // progress and, through the combined state, a running sign-in.
                if (_processState.IsProcessing)
                {
                    return;
                }

                using (_processState.BeginProcessing())
                {
                    // The trial dialog is aborted before navigation, and history is cleared so
                    // that Back cannot return to this page after a reset.
                    await _trialSchoolEntryViewViewModel.AbortDialogAsync();

                    _navigationService.ClearHistory();
                    _navigationService.Navigate("Reset", null);
                }
            }
            catch (Exception ex)
            {
                _exceptionHandlingService.HandleException(ex);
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
            if (!await _clientDateTimeChecker.CheckAsync())
            {
                // A failed clock check stops sign-in with a SignInException carrying the localized
                // "Code_IncorrectSystemDate" text.
                throw new SignInException(_resourceLoader.GetString("Code_IncorrectSystemDate"));
            }

            // CancellationToken.None means this sign-in cannot be cancelled from the page once
            // started.
            var signedInUser = await _signInService.SignInAsync(credential, CancellationToken.None);

            _navigationService.ClearHistory();
            _navigationService.Navigate(signedInUser.IsGenericUser ? "Impersonate" : "Desktop", null);
        }

        public ProcessState ProcessState
        {
            get { return _processState; }
        }

        public System.Windows.Input.ICommand LaunchSignUpPageCommand { get; }

        private async Task LaunchSignUpPageAsync()
        {
            if (!await _clientDateTimeChecker.CheckAsync())
            {
                throw new SignInException(_resourceLoader.GetString("Code_IncorrectSystemDate"));
            }

            ServerCapabilities capabilities;
            // Progress is shown only during the capabilities query and released before any dialog
            // opens, so the trial dialog is not covered by it.
            using (ShowProgressState.BeginProcessing())
            {
                capabilities = await _signInService.QueryServerCapabilitiesAsync();
            }

            if (capabilities.IsTrialSchoolEntrySupported)
            {
                var result = await _trialSchoolEntryViewViewModel.ShowAsync();
                // On cancel the method returns and Credential keeps its previous value.
                if (result.IsCancelled)
                {
                    return;
                }

                // The trial credential is stored in Credential first, so the page holds it even if
                // the sign-in that follows throws. This path calls SignInAsync directly under
                // ShowProgressState, not through SignInCommand and its combined state.
                Credential = result.Data;

                using (ShowProgressState.BeginProcessing())
                {
                    await SignInAsync(Credential);
                }
            }
            else
            {
                using (ShowProgressState.BeginProcessing())
                {
                    // The localized relative path is resolved against the server's frontend
                    // address by the Uri(base, relative) rules.
                    await Launcher.LaunchUriAsync(new Uri(_serverInformationRepository.GetServerInformation().FrontendUri, _resourceLoader.GetString("Code_SignUpRelativeUri")));
                }
            }
        }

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
    }
}
