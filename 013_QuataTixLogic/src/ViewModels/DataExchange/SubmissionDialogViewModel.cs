/*
 * Runs a dialog that lists the submissions of a note session and lets the user preview one, start
 * a new one or delete one. Each show builds a fresh headline collection for the given session and
 * hands it the preview and delete callbacks defined here. Release disposes that collection and
 * raises change notification. Previewing an existing entry and starting a new one both build
 * ShowSubmissionPreviewArgs and await the single nested preview dialog: a cancelled preview
 * reloads the list, and otherwise the returned data goes to Submit. Every handler copies
 * _collectionViewModel into a local and returns when it is null, so handlers started after release
 * do nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>
    /// 提出一覧ページの振る舞いを定義するクラスです。
    /// </summary>
    public sealed class SubmissionDialogViewModel : DialogSource<SubmittedDocumentData>, ISubmissionDialogViewModel
    {
        /// <summary>
        /// Screen-sharing flag, given both to the preview dialog's constructor and to every
        /// ShowSubmissionPreviewArgs built here.
        /// </summary>
        private readonly BooleanViewModel _isScreenSharing;
        private readonly IMessageDialogService _messageDialogService;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        /// <summary>
        /// Created and owned here. One instance is reused for every preview, cancelled together
        /// with this dialog and aborted through OnAbortDialogAsync.
        /// </summary>
        private readonly SubmissionPreviewDialogViewModel _previewDialogViewModel;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;

        /// <summary>
        /// Null until a dialog is shown and again after release. It is replaced on each
        /// ShowDialogAsync call.
        /// </summary>
        private SubmissionHeadlineCollectionViewModel _collectionViewModel;

        public SubmissionDialogViewModel(IAppPackageInformationService appPackageInformationService, IEventAggregator eventAggregator, IResourceLoader resourceLoader, IExceptionHandlingService exceptionHandlingService, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, IPrintService printService, INetworkStatusMonitor networkStatusMonitor, IWebBrowseInformationService webBrowseInformationService, ISubmissionSettingsRepository submissionSettingsRepository, ICardClipViewModelFactory clipViewModelFactory, IServerCapabilitiesViewModel serverCapabilities, DrawingSettingsViewModel drawingSettingsViewModel, ProcessState showProgressState, BooleanViewModel isScreenSharing, IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel, ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _messageDialogService = messageDialogService;
            _networkStatusMonitor = networkStatusMonitor;
            _isScreenSharing = isScreenSharing;
            // The preview receives the same services. showProgressState is passed only to the
            // preview, while this class's own commands use the separate state created below.
            _previewDialogViewModel = new SubmissionPreviewDialogViewModel(
                appPackageInformationService,
                eventAggregator,
                resourceLoader,
                exceptionHandlingService,
                messageDialogService,
                printService,
                safeCommandFactory,
                networkStatusMonitor,
                webBrowseInformationService,
                submissionSettingsRepository,
                clipViewModelFactory,
                serverCapabilities,
                drawingSettingsViewModel,
                showProgressState,
                isScreenSharing,
                screenSharingStatusViewViewModel,
                trajectoryPointerViewViewModel);

            // A single ProcessState instance is shared by both commands of this dialog.
            ProcessState state = new ProcessState();
            HideHeadlineCommand = safeCommandFactory.FromSyncHandler(state, CancelDialog);
            NewSubmissionCommand = safeCommandFactory.FromAsyncHandler(state, CreateSubmissionAsync);
        }

        public ISubmissionHeadlineCollectionViewModel CollectionViewModel
        {
            get
            {
                return this._collectionViewModel;
            }
        }

        public ICommand NewSubmissionCommand { get; private set; }

        public ICommand HideHeadlineCommand { get; private set; }

        public ISubmissionPreviewDialogViewModel PreviewDialogViewModel
        {
            get
            {
                return this._previewDialogViewModel;
            }
        }

        public Task<DialogResult<SubmittedDocumentData>> ShowDialogAsync(INoteSession noteSession)
        {
            return ShowDialogAsync(() =>
            {
                // The signed-in user's capability is read each time the dialog opens. It is stored
                // in the collection and decides which start path CreateSubmissionAsync takes.
                bool multiSubmissionSupported = noteSession.SignedInUser.GetCapabilities().IsMultiSubmissionSupported;
                _collectionViewModel = new SubmissionHeadlineCollectionViewModel(_resourceLoader, _safeCommandFactory, _networkStatusMonitor, noteSession, multiSubmissionSupported, ShowPreviewDialogAsync, DeleteSelectedSubmissionsAsync);
                // The property has no setter, so bindings learn of the new collection only through
                // this notification.
                this.OnPropertyChanged("CollectionViewModel");
            });
        }

        private void CancelDialog()
        {
            // The nested preview is cancelled before this dialog itself.
            this._previewDialogViewModel.Cancel();
            this.Cancel();
        }

        protected override async Task OnAbortDialogAsync()
        {
            // Abort is only forwarded to the preview. The collection is cleaned up in
            // OnReleaseDialogAsync.
            await _previewDialogViewModel.AbortDialogAsync();
        }

        protected override Task OnReleaseDialogAsync()
        {
            // This guard makes release repeatable: a second call finds null and does nothing.
            if (_collectionViewModel != null)
            {
                _collectionViewModel.Dispose();
                _collectionViewModel = null;
                this.OnPropertyChanged("CollectionViewModel");
            }

            // Nothing here is awaited, so an already completed task is returned.
            return Task.FromResult(0);
        }

        private async Task ShowPreviewDialogAsync(SubmissionHeadlineViewModel headlineViewModel)
        {
            // The local keeps pointing at the same collection across the await below, even if
            // release clears the field meanwhile.
            SubmissionHeadlineCollectionViewModel headlines = _collectionViewModel;
            if (headlines == null)
                return;

            // Values come from the chosen headline. The final flag is the collection's
            // multi-submission setting, whereas the new-submission path passes constants.
            var args = new ShowSubmissionPreviewArgs(
                headlines.NoteSession,
                _isScreenSharing,
                headlineViewModel.ServerClock,
                headlineViewModel.Headline.SubmissionNumber,
                headlineViewModel.Headline.SubmissionMessage,
                headlineViewModel.Headline.ExpiryDate,
                headlineViewModel.Headline.HideAuthor,
                headlineViewModel.Headline.RevealAnswer,
                headlineViewModel.Headline.HasSubmitted,
                headlines.IsMulitSubmissionEnabled);

            var result = await _previewDialogViewModel.ShowDialogAsync(args);
            // A cancelled preview reloads the headline list instead of submitting anything.
            if (result.IsCancelled)
            {
                headlines.Reload();
                return;
            }

            Submit(result.Data);
        }

        private async Task CreateSubmissionAsync()
        {
            var headlines = _collectionViewModel;
            if (headlines == null)
                return;

            // The token provider is disposed when creation ends, including on the early returns
            // after a cancelled preview.
            using (var cancellationTokenProvider = TryGetDialogCancellationToken())
            {
                string message = headlines.CreateNewSubmissionMessage();
                // With multi-submission the start call also takes an expiry produced by the
                // collection. The legacy call takes only the message and reads the expiry from its
                // response.
                if (headlines.IsMulitSubmissionEnabled)
                {
                    DateTimeOffset expiry = headlines.CreateNewExpiryDate();
                    var newly = await headlines.NoteSession.StartNewSubmissionAsync(message, expiry, cancellationTokenProvider.Token);

                    // hasSubmitted is false because the submission was just started, and the
                    // multi-submission flag is fixed to true on this path.
                    var args = new ShowSubmissionPreviewArgs(
                        headlines.NoteSession,
                        _isScreenSharing,
                        newly.ServerClock,
                        newly.SubmissionNumber,
                        newly.SubmissionMessage,
                        newly.Expiry,
                        newly.HideAuthor,
                        newly.RevealAnswer,
                        false,
                        true);

                    var result = await _previewDialogViewModel.ShowDialogAsync(args);
                    if (result.IsCancelled)
                    {
                        headlines.Reload();
                        return;
                    }

                    Submit(result.Data);
                }
                else
                {
                    // The legacy path mirrors the branch above but has no expiry argument.
                    var newly = await headlines.NoteSession.LegacyStartNewSubmissionAsync(message, cancellationTokenProvider.Token);
                    // Both flags are false here: the submission is new and multi-submission is
                    // off.
                    var args = new ShowSubmissionPreviewArgs(
                        headlines.NoteSession,
                        _isScreenSharing,
                        newly.ServerClock,
                        newly.SubmissionNumber,
                        newly.SubmissionMessage,
                        newly.Expiry,
                        newly.HideAuthor,
                        newly.RevealAnswer,
                        false,
                        false);

                    var result = await _previewDialogViewModel.ShowDialogAsync(args);
                    if (result.IsCancelled)
                    {
                        headlines.Reload();
                        return;
                    }
                    Submit(result.Data);
                }
            }
        }

        private async Task DeleteSelectedSubmissionsAsync(SubmissionHeadlineViewModel headlineViewModel)
        {
            var headlines = _collectionViewModel;
            if (headlines == null)
                return;

            // Each command's Id is a boolean, with Cancel as false and Delete as true, so the
            // dialog result can be cast to bool to tell which was chosen.
            List<ResourceDialogCommand> commands = new List<ResourceDialogCommand>()
            {
                new ResourceDialogCommand()
                {
                    Id = false,
                    Label = new ResourceStringResolver("Code_Cancel"),
                    CommandType = DialogCommandType.Cancel
                },
                new ResourceDialogCommand()
                {
                    Id = true,
                    Label = new ResourceStringResolver("Code_Delete")
                }
            };
            object result = await _messageDialogService.ShowResourceAsync(
                new ResourceStringResolver("Code_ConfirmDeleteSubmissions"),
                commands);
            // A null result, or false from the Cancel command, leaves the list and the server
            // untouched.
            if (result == null)
                return;
            if (!(bool)result)
                return;

            // If no dialog cancellation token can be obtained, deletion stops before any server
            // call.
            using (var cancellationTokenProvider = TryGetDialogCancellationToken())
            {
                if (cancellationTokenProvider == null)
                    return;

                // The server delete runs first and the item is removed from the list only
                // afterwards, so a delete that throws leaves the entry shown.
                await headlines.NoteSession.DeleteSubmissionAsync(headlineViewModel.Headline.SubmissionNumber, cancellationTokenProvider.Token);
                headlines.RemoveItem(headlineViewModel);
            }
        }
    }
}
