/*
 * Runs a dialog that lists teachers and lets the user sign in as a chosen teacher, using a
 * password given when the dialog opens. ShowAsync stores the password and starts loading the list,
 * ReloadCommand clears and reloads it, and ImpersonateCommand asks for confirmation, impersonates
 * the teacher, resets navigation to the desktop page and submits the dialog. Impersonation and
 * reload run on one serial executor. List loading runs on a second executor and cancels any
 * earlier load before it starts. Releasing the dialog cancels and drains both executors.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using Microsoft.Practices.Prism.Mvvm.Interfaces;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels {
    public sealed class TeacherQuickLoginDialogViewModel : DialogSource, ITeacherQuickLoginDialogViewModel {
        private readonly IImpersonateService _impersonateService;
        private readonly SerialExecutor _listExecutor;
        private readonly INavigationService _navigationService;
        private readonly ProcessState _processState;
        private readonly QuickLoginConfirmDialogViewModel _quickLoginConfirmDialogViewModel;
        private readonly IResourceLoader _resourceLoader;
        private readonly SerialExecutor _serialExecutor;
        private readonly ProcessState _showProgressState;

        private bool _hasMessage;
        private string _message;
        /// <summary>
        /// Set on each ShowAsync and passed unchanged to every impersonation attempt until the
        /// dialog is shown again.
        /// </summary>
        private SecretText _password;
        private IEnumerable<UserTag> _teachers;

        public TeacherQuickLoginDialogViewModel(ISafeCommandFactory safeCommandFactory, IImpersonateService impersonateService, INavigationService navigationService, IResourceLoader resourceLoader) {
            _impersonateService = impersonateService;
            _navigationService = navigationService;
            _resourceLoader = resourceLoader;

            _serialExecutor = new SerialExecutor();
            _listExecutor = new SerialExecutor();
            _processState = new ProcessState();
            _showProgressState = new ProcessState();

            _quickLoginConfirmDialogViewModel = new QuickLoginConfirmDialogViewModel(safeCommandFactory);
            // Reload is bound to both the busy state and the progress state, while impersonate and
            // cancel use only the busy state.
            var processState = new ProgressProcessState(_processState, _showProgressState);
            ReloadCommand = safeCommandFactory.FromAsyncHandler(processState, ReloadAsync);
            ImpersonateCommand = safeCommandFactory.FromAsyncHandler<UserTag>(_processState, ImpersonateAsync);
            CancelCommand = safeCommandFactory.FromSyncHandler(_processState, Cancel);
        }

        public bool HasMessage {
            get { return _hasMessage; }
            private set { this.SetProperty(ref _hasMessage, value); }
        }

        public string Message {
            get { return _message; }
            private set { this.SetProperty(ref _message, value); }
        }

        public IProcessState ProcessState {
            get { return _processState; }
        }

        public IProcessState ShowProgressState {
            get { return _showProgressState; }
        }

        public IEnumerable<UserTag> Teachers {
            get { return _teachers; }
            private set { this.SetProperty(ref _teachers, value); }
        }

        public ICommand ReloadCommand { get; }

        public IAsyncCommand<UserTag> ImpersonateCommand { get; }

        public ICommand CancelCommand { get; }

        public IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel {
            get { return _quickLoginConfirmDialogViewModel; }
        }

        private async Task ImpersonateAsync(UserTag user) {
            await _serialExecutor.RunAsync(async cancellationToken => {
                var result = await _quickLoginConfirmDialogViewModel.ShowAsync(user.Name, _resourceLoader.GetString(@"Code_ConfirmQuickLogin"));
                // Declining returns before the progress state is entered, so the dialog stays open
                // and nothing changes.
                if (!result) {
                    return;
                }
                // Progress covers only the service call and navigation, not the time the
                // confirmation dialog is open.
                using (_showProgressState.BeginProcessing()) {
                    await _impersonateService.ImpersonateAsync(user.Id, _password, cancellationToken);
                    // If ImpersonateAsync throws, these steps are skipped, so navigation is
                    // untouched and the dialog is not submitted.
                    _navigationService.ClearHistory();
                    _navigationService.Navigate("Desktop", null);
                    Submit();
                }
            });
        }

        private async Task ReloadAsync() {
            await _serialExecutor.RunAsync(_ => {
                // The list is emptied first. ListTeachers is async void, so this step ends as soon
                // as loading starts, not when it completes.
                Teachers = null;
                ListTeachers();
            });
        }

        public async Task<bool> ShowAsync(string password) {
            return await ShowDialogAsync(() => {
                // Message state is reset on every show so text from an earlier session does not
                // remain.
                _password = SecretText.FromClearText(password);
                HasMessage = false;
                Message = string.Empty;
                ListTeachers();
            });
        }

        protected override async Task OnReleaseDialogAsync() {
            // Work is cancelled before flushing so the awaits below wait only for cancellation to
            // settle rather than for work to run to completion.
            _serialExecutor.CancelAll();
            _listExecutor.CancelAll();
            await _serialExecutor.FlushAsync();
            await _listExecutor.FlushAsync();
        }

        /// <summary>
        /// Callers cannot await this method, so every failure is handled inside it.
        /// </summary>
        private async void ListTeachers() {
            try {
                using (_showProgressState.BeginProcessing()) {
                    // Cancels an in-flight load so an older response cannot overwrite the list
                    // after a newer load starts.
                    _listExecutor.CancelAll();
                    await _listExecutor.RunAsync(async cancellationToken => {
                        HasMessage = false;
                        Message = string.Empty;

                        var response = await _impersonateService.ListTeachersAsync(cancellationToken);

                        Teachers = response;

                        // Teachers is still assigned when the response is null or empty. Only then
                        // is the not-registered message shown.
                        if (response == null || response.Count <= 0) {
                            Message = _resourceLoader.GetString(@"Code_TeacherNotRegistered");
                            HasMessage = true;
                        }
                    });
                }
            } catch (OperationCanceledException) {
                // ignore
            } catch (Exception ex) {
                // A cancelled load, for example one replaced by a reload or stopped by release, is
                // ignored above. Any other failure is logged and its text shown as the message.
                Log.Warn(ex);
                Message = ex.Message;
                HasMessage = true;
            }
        }
    }
}
