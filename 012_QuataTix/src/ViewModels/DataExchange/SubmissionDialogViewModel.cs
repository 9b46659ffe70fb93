/*
 * Runs a dialog that lists a session's submissions and opens a separate preview dialog from it.
 * The dialog's result is a set of SubmittedDocumentData. ShowDialogAsync builds a new headline
 * collection for the session and hands it two callbacks, ShowPreviewDialogAsync and
 * DeleteSelectedSubmissionsAsync; NewSubmissionCommand starts a submission on the server and then
 * opens the preview. When a preview ends with data, that data goes to Submit; when it is
 * cancelled, the list reloads and stays open. The collection field is shared by all handlers: it
 * is set when the dialog is shown and cleared on release, so each handler copies it first and
 * returns if it is null.
 */
namespace QuataTix.ViewModels.DataExchange {
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Models.Submissions;
    using QuataTix.Models.Remote;
    using QuataTix.Repositories;
    using QuataTix.Services;
    using QuataTix.Services.Print;
    using QuataTix.Services.Sessions;
    using QuataTix.ViewModels.Cards;
    using QuataTix.ViewModels.Common;
    using QuataTix.ViewModels.Edit;
    using QuataTix.ViewModels.ScreenSharing;
    using QuataTix.ViewModels.Trajectory;
    using Prism.Events;
    using Prism.Windows.AppModel;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;

    /// <summary>
    /// Results from the list dialog and from its nested preview have the same type, so a preview
    /// result can be returned or submitted as it is.
    /// </summary>
    public sealed class SubmissionDialogViewModel
        : DialogSource<IEnumerable<SubmittedDocumentData>>, ISubmissionDialogViewModel {
        readonly BooleanViewModel _isScreenSharing;
        readonly IMessageDialogService _messageDialogService;
        readonly INetworkStatusMonitor _networkStatusMonitor;
        readonly SubmissionPreviewDialogViewModel _previewDialogViewModel;
        readonly IResourceLoader _resourceLoader;
        readonly ISafeCommandFactory _safeCommandFactory;
        /// <summary>
        /// Not readonly: it is null before ShowDialogAsync's setup runs and after
        /// OnReleaseDialogAsync, and it is replaced on each showing.
        /// </summary>
        SubmissionHeadlineCollectionViewModel _collectionViewModel;

        public SubmissionDialogViewModel(IAppPackageInformationService appPackageInformationService, IEventAggregator eventAggregator, IResourceLoader resourceLoader, IExceptionHandlingService exceptionHandlingService, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, IPrintService printService, INetworkStatusMonitor networkStatusMonitor, IWebBrowseInformationService webBrowseInformationService, ISubmissionSettingsRepository submissionSettingsRepository, ICardClipViewModelFactory clipViewModelFactory, IServerCapabilitiesViewModel serverCapabilities, DrawingSettingsViewModel drawingSettingsViewModel, ProcessState showProgressState, BooleanViewModel isScreenSharing, IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel, ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel, IUserSettingsRepository userSettingsRepository) {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _messageDialogService = messageDialogService;
            _networkStatusMonitor = networkStatusMonitor;
            _isScreenSharing = isScreenSharing;
            // One preview view model is built here and reused for every preview this dialog opens;
            // it gets the same screen-sharing flag that later goes into every
            // ShowSubmissionPreviewArgs.
            _previewDialogViewModel = new SubmissionPreviewDialogViewModel(appPackageInformationService, eventAggregator, resourceLoader, exceptionHandlingService, messageDialogService, printService, safeCommandFactory, networkStatusMonitor, webBrowseInformationService, clipViewModelFactory, serverCapabilities, drawingSettingsViewModel, showProgressState, isScreenSharing, screenSharingStatusViewViewModel, trajectoryPointerViewViewModel, userSettingsRepository);
            // Both commands are given this new ProcessState, not the showProgressState passed to
            // the constructor.
            ProcessState processState = new ProcessState();
            HideHeadlineCommand = safeCommandFactory.FromSyncHandler(processState, CancelDialog);
            NewSubmissionCommand = safeCommandFactory.FromAsyncHandler(processState, CreateSubmissionAsync);
        }

        public ISubmissionHeadlineCollectionViewModel CollectionViewModel => _collectionViewModel;

        public ICommand NewSubmissionCommand { get; }

        public ICommand HideHeadlineCommand { get; }

        public ISubmissionPreviewDialogViewModel PreviewDialogViewModel => _previewDialogViewModel;

        public Task<DialogResult<IEnumerable<SubmittedDocumentData>>> ShowDialogAsync(INoteSession noteSession) {
            return ShowDialogAsync(() => {
                // The capability is read once per showing and kept in the collection, where later
                // handlers read it back as IsMulitSubmissionEnabled.
                bool enabledMultiSubmissionFeature = noteSession.SignedInUser.GetCapabilities().IsMultiSubmissionSupported;
                _collectionViewModel = new SubmissionHeadlineCollectionViewModel(_resourceLoader, _safeCommandFactory, _networkStatusMonitor, noteSession, enabledMultiSubmissionFeature, ShowPreviewDialogAsync, DeleteSelectedSubmissionsAsync);
                // CollectionViewModel has no setter, so this notification is the only way bindings
                // learn that the collection was replaced.
                OnPropertyChanged(nameof(CollectionViewModel));
            });
        }

        /// <summary>
        /// Cancels the preview before this dialog, so hiding the list also closes any preview open
        /// over it.
        /// </summary>
        void CancelDialog() {
            _previewDialogViewModel.Cancel();
            Cancel();
        }

        /// <summary>
        /// Aborting the list dialog also aborts the nested preview.
        /// </summary>
        protected override async Task OnAbortDialogAsync() {
            await _previewDialogViewModel.AbortDialogAsync();
        }

        /// <summary>
        /// The null check makes a second release, or a release before setup, do nothing; otherwise
        /// the collection is disposed, cleared and the binding notified.
        /// </summary>
        protected override Task OnReleaseDialogAsync() {
            if (_collectionViewModel != null) {
                _collectionViewModel.Dispose();
                _collectionViewModel = null;
                OnPropertyChanged(nameof(CollectionViewModel));
            }
            // Nothing here is asynchronous, so a completed task is returned.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Opens the preview without the list first; if the preview is cancelled the list dialog is
        /// shown for the session and its result is returned.
        /// </summary>
        public async Task<DialogResult<IEnumerable<SubmittedDocumentData>>> ShowDirectPreviewDialogAsync(ShowSubmissionPreviewArgs previewArgs, INoteSession noteSession) {
            // If the preview is not cancelled, its result is returned and the list dialog never
            // opens; if it is cancelled, the list dialog's own result is returned.
            DialogResult<IEnumerable<SubmittedDocumentData>> previewResult = await _previewDialogViewModel.ShowDialogAsync(previewArgs);
            if (previewResult.IsCancelled) {
                return await ShowDialogAsync(noteSession);
            }
            return previewResult;
        }

        async Task ShowPreviewDialogAsync(SubmissionHeadlineViewModel headlineViewModel) {
            // The field is copied because release can set it to null during the awaits below; the
            // local keeps pointing at the collection this preview was opened from.
            SubmissionHeadlineCollectionViewModel collectionViewModel = _collectionViewModel;
            if (collectionViewModel == null) {
                return;
            }
            // Every field comes from the chosen headline, except the session and the
            // multi-submission flag, which come from the collection.
            ShowSubmissionPreviewArgs previewArgs = new ShowSubmissionPreviewArgs(collectionViewModel.NoteSession,
                _isScreenSharing,
                headlineViewModel.ServerClock,
                headlineViewModel.Headline.SubmissionNumber,
                headlineViewModel.Headline.SubmissionMessage,
                headlineViewModel.Headline.ExpiryDate,
                headlineViewModel.Headline.HideAuthor,
                headlineViewModel.Headline.RevealAnswer,
                headlineViewModel.Headline.HasSubmitted,
                collectionViewModel.IsMulitSubmissionEnabled);
            DialogResult<IEnumerable<SubmittedDocumentData>> previewResult = await _previewDialogViewModel.ShowDialogAsync(previewArgs);
            // A cancelled preview returns to the list, which is reloaded so that changes made in
            // the preview show up.
            if (previewResult.IsCancelled) {
                collectionViewModel.Reload();
                return;
            }
            // Data from a preview that was not cancelled is passed to Submit.
            Submit(previewResult.Data);
        }

        async Task CreateSubmissionAsync() {
            SubmissionHeadlineCollectionViewModel collectionViewModel = _collectionViewModel;
            if (collectionViewModel == null) {
                return;
            }
            // The token source is disposed when the block ends, whichever branch runs.
            using (var cancelSource = TryGetDialogCancellationToken()) {
                string message = collectionViewModel.CreateNewSubmissionMessage();
                // Multi-submission servers also get an expiry date; the other branch calls the
                // legacy start method with the message alone.
                if (collectionViewModel.IsMulitSubmissionEnabled) {
                    DateTimeOffset expiry = collectionViewModel.CreateNewExpiryDate();
                    NewSubmissionResult submissionResult =
                        await collectionViewModel.NoteSession.StartNewSubmissionAsync(message, expiry, cancelSource.Token);
                    // The next-to-last argument is false because the submission is new; the last
                    // argument marks multi-submission as enabled.
                    ShowSubmissionPreviewArgs args = new ShowSubmissionPreviewArgs(
                            collectionViewModel.NoteSession,
                            _isScreenSharing,
                            submissionResult.ServerClock,
                            submissionResult.SubmissionNumber,
                            submissionResult.SubmissionMessage,
                            submissionResult.Expiry,
                            submissionResult.HideAuthor,
                            submissionResult.RevealAnswer,
                            false, true);
                    DialogResult<IEnumerable<SubmittedDocumentData>> previewResult = await _previewDialogViewModel.ShowDialogAsync(args);
                    if (previewResult.IsCancelled) {
                        collectionViewModel.Reload();
                        return;
                    }
                    Submit(previewResult.Data);
                }
                else {
                    NewSubmissionResult submissionResult =
                        await collectionViewModel.NoteSession.LegacyStartNewSubmissionAsync(message, cancelSource.Token);
                    // The arguments are the same as in the other branch, except that the last one
                    // is false because multi-submission is off.
                    ShowSubmissionPreviewArgs args = new ShowSubmissionPreviewArgs(
                        collectionViewModel.NoteSession,
                        _isScreenSharing,
                        submissionResult.ServerClock,
                        submissionResult.SubmissionNumber,
                        submissionResult.SubmissionMessage,
                        submissionResult.Expiry,
                        submissionResult.HideAuthor,
                        submissionResult.RevealAnswer,
                        false, false);
                    DialogResult<IEnumerable<SubmittedDocumentData>> previewResult = await _previewDialogViewModel.ShowDialogAsync(args);
                    // Cancelling here works as in the other branch: the list reloads and the
                    // dialog stays open.
                    if (previewResult.IsCancelled) {
                        collectionViewModel.Reload();
                        return;
                    }
                    Submit(previewResult.Data);
                }
            }
        }

        async Task DeleteSelectedSubmissionsAsync(SubmissionHeadlineViewModel headlineViewModel) {
            SubmissionHeadlineCollectionViewModel collectionViewModel = _collectionViewModel;
            if (collectionViewModel == null) {
                return;
            }
            // Asks for confirmation; the two commands carry bool Ids, false for Cancel and true
            // for Delete, and the chosen Id comes back as the result.
            object result = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmDeleteSubmissions", new object[0]), new List<ResourceDialogCommand>() {
                new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Cancel", new object[0]), CommandType = DialogCommandType.Cancel },
                new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_Delete", new object[0]) }
            });
            // Nothing is deleted when the result is null or false, so only an explicit Delete goes
            // on.
            if (result == null || !(bool)result) {
                return;
            }
            using (var cancelSource = TryGetDialogCancellationToken()) {
                // Without a dialog token source, the delete is skipped and no message is shown.
                if (cancelSource == null) {
                    return;
                }
                // The server delete runs before the local removal, so if the call throws, the
                // headline stays in the list.
                await collectionViewModel.NoteSession.DeleteSubmissionAsync(headlineViewModel.Headline.SubmissionNumber, cancelSource.Token);
                collectionViewModel.RemoveItem(headlineViewModel);
            }
        }
    }
}
