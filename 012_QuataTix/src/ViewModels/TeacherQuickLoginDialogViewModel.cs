/*
 * Drives a dialog that lists teachers and lets the user sign in as a chosen one. ShowAsync stores
 * the password and starts loading the list through a task queue. Picking a teacher runs the
 * impersonate command, which asks for confirmation, impersonates with the stored password, moves
 * to the desktop page and closes the dialog. ReloadCommand and ImpersonateCommand both run their
 * work through one shared TaskRunner. Two process states are exposed: one for any running command
 * and one for showing progress. Releasing the dialog cancels pending work and waits for both
 * executors to settle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using QuataTix.Services;
using Prism.Windows.AppModel;
using Prism.Windows.Navigation;

namespace QuataTix.ViewModels
{
    public sealed class TeacherQuickLoginDialogViewModel : DialogSource, ITeacherQuickLoginDialogViewModel
    {
        private readonly CancellationTokenContext _cancellationTokenContext;
        private readonly IImpersonateService _impersonateService;
        private readonly TaskQueue _listExecutor;
        private readonly INavigationService _navigationService;
        private readonly ProcessState _processState;
        private readonly QuickLoginConfirmDialogViewModel _quickLoginConfirmDialogViewModel;
        private readonly IResourceLoader _resourceLoader;
        private readonly TaskRunner _serialExecutor;
        private readonly ProcessState _showProgressState;
        private bool _hasMessage;
        private string _message;
        private SecretText _password;
        private IEnumerable<UserTag> _teachers;

        public TeacherQuickLoginDialogViewModel(
            ISafeCommandFactory safeCommandFactory,
            IImpersonateService impersonateService,
            INavigationService navigationService,
            IResourceLoader resourceLoader)
        {
            _impersonateService = impersonateService;
            _navigationService = navigationService;
            _resourceLoader = resourceLoader;
            // Reload and impersonate both run their bodies through this one runner, and release
            // waits on it too.
            _serialExecutor = new TaskRunner(1);
            _cancellationTokenContext = new CancellationTokenContext();
            _listExecutor = new TaskQueue();
            _processState = new ProcessState();
            _showProgressState = new ProcessState();
            _quickLoginConfirmDialogViewModel = new QuickLoginConfirmDialogViewModel(safeCommandFactory);
            // Reload reports through both states, so the progress indicator covers it; impersonate
            // reports only through _processState and turns progress on itself after confirmation.
            var progressState = new ProgressProcessState(_processState, _showProgressState);
            ReloadCommand = safeCommandFactory.FromAsyncHandler(progressState, ReloadAsync);
            ImpersonateCommand = safeCommandFactory.FromAsyncHandler<UserTag>(_processState, ImpersonateAsync);
            CancelCommand = safeCommandFactory.FromSyncHandler(_processState, Cancel);
        }

        public bool HasMessage
        {
            get { return _hasMessage; }
            private set { SetProperty(ref _hasMessage, value); }
        }

        public string Message
        {
            get { return _message; }
            private set { SetProperty(ref _message, value); }
        }

        public IProcessState ProcessState
        {
            get { return _processState; }
        }

        public IProcessState ShowProgressState
        {
            get { return _showProgressState; }
        }

        public IEnumerable<UserTag> Teachers
        {
            get { return _teachers; }
            private set { SetProperty(ref _teachers, value); }
        }

        public ICommand ReloadCommand { get; private set; }

        public IAsyncCommand<UserTag> ImpersonateCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel
        {
            get { return _quickLoginConfirmDialogViewModel; }
        }

        private async Task ImpersonateAsync(UserTag user)
        {
            // The token comes from the shared context, so OnReleaseDialogAsync can cancel an
            // impersonation that is still running.
            using (var cancellationToken = _cancellationTokenContext.GetTokenProvider())
            {
                await _serialExecutor.RunAsync(
                    async () =>
                    {
                        bool result =
                            await _quickLoginConfirmDialogViewModel.ShowAsync(user.Name, _resourceLoader.GetString("Code_ConfirmQuickLogin"));
                        // A declined confirmation returns without impersonating or closing the
                        // dialog.
                        if (result)
                        {
                            using (_showProgressState.BeginProcessing())
                            {
                                // If impersonation throws, the navigation and Submit below never
                                // run and the dialog stays open.
                                await _impersonateService.ImpersonateAsync(user.Id, _password, cancellationToken.Token);
                                _navigationService.Navigate("Desktop", null);
                                // History is cleared after navigating, so back navigation cannot
                                // return to the page that showed this dialog.
                                _navigationService.ClearHistory();
                                Submit();
                            }
                        }
                    },
                    cancellationToken.Token);
            }
        }

        private async Task ReloadAsync()
        {
            await _serialExecutor.RunAsync(() =>
            {
                // Clearing the list first empties the bound view while the new request runs.
                Teachers = null;
                ListTeachers();
            });
        }

        public async Task<bool> ShowAsync(string password)
        {
            return await ShowDialogAsync(() =>
            {
                // The password is kept for the dialog's lifetime and passed to every impersonation
                // attempt.
                _password = SecretText.FromClearText(password);
                HasMessage = false;
                Message = string.Empty;
                ListTeachers();
            });
        }

        protected override async Task OnReleaseDialogAsync()
        {
            // Cancel first so that the awaits below do not wait on an impersonation or a list
            // request that is still running.
            _cancellationTokenContext.Cancel();
            _listExecutor.CancelAll();
            // Running an empty action on the runner waits until whatever it is already running has
            // finished.
            await _serialExecutor.RunAsync(() => { });
            await _listExecutor.FlushAsync();
        }

        private void ListTeachers()
        {
            // Cancelling queued requests before posting means only the latest ShowAsync or reload
            // request fills the list.
            _listExecutor.CancelAll();
            _listExecutor.Post(
                async cancellationToken =>
                {
                    using (_showProgressState.BeginProcessing())
                    {
                        HasMessage = false;
                        Message = string.Empty;
                        List<UserTag> list = await _impersonateService.ListTeachersAsync(cancellationToken);
                        // Teachers with a sort key come first, ordered by key and then by Id,
                        // through UserTagComparer.
                        Teachers = list.OrderBy(item => item, new UserTagComparer());
                        // An empty result is not an error, so it gets its own message rather than
                        // the exception path below.
                        if (list == null || list.Count <= 0)
                        {
                            Message = _resourceLoader.GetString("Code_TeacherNotRegistered");
                            HasMessage = true;
                        }
                    }
                },
                args =>
                {
                    // This completion callback shows a message only when the request failed. The
                    // message is the exception's own text.
                    if (args.Exception != null)
                    {
                        Log.Warn(args.Exception);
                        Message = args.Exception.Message;
                        HasMessage = true;
                    }
                });
        }
    }
}
