/*
 * Wires injected services and dialog view models into the desktop page's commands, then handles
 * opening, switching and adding notes, creating and copying cards, sending cards to recipients,
 * signing out, selection and a pointer-state event. Most work is passed to NoteSessionViewModel,
 * wrapped in progress-bar or dialog processing scopes that end when disposed. Several entry points
 * are async void and catch their own exceptions, passing them to OnException or the exception
 * handling service, since nothing awaits them. A video setting change reloads cards only when no
 * dialog or send is active and a note is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using DravoNia.Series;
using QuataTix.Logic.Helpers.Resources;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.Share;
using QuataTix.Logic.ViewModels.SelectMail;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Desktop;
using QuataTix.Logic.Services.SelectNote;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.ViewModels.SelectImage;
using QuataTix.Logic.Models;
using QuataTix.Logic.ViewModels.SelectNote;
using System.Threading.Tasks;
using Permissions = DravoNia.UI.Desktop.Permissions;
using QuataTix.Logic.Pages;
using Microsoft.Practices.Prism.PubSubEvents;
using QuataTix.Logic.Services.Event;
using QuataTix.Logic.Models.ImageSearch;
using DravoNia.Foundation;
using Microsoft.Practices.Prism.StoreApps;
using DravoNia.Logging;
using QuataTix.Logic.ViewModels.ViewSwitch;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class DesktopPageViewModel : ViewModel, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
    {
        #region field

        private readonly IEventAggregator _eventAggregator;
        private readonly IPrintService _printService;
        private readonly IUserSessionService _userSessionService;
        private readonly IUserSettingsRepository _userSettingsRepository;
        private readonly ISelectNoteDialogViewModel _selectNoteDialogViewModel;
        private readonly ISelectImageViewModel _selectImageViewModel;
        private readonly ISelectMailViewModel _selectMailViewModel;
        private readonly IShareViewModel _shareViewModel;
        private readonly IEditDialogViewModel _editDialogViewModel;
        private readonly ISelectSendToDialogViewModel _sendToDialogViewModel;
        private readonly ISelectSendModeDialogViewModel _selectSendModeDialogViewModel;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        /// <summary>
        /// Read by OnVideoSettingChanged and SaveDirtyAsync to skip work when no note is open; this
        /// part never assigns it.
        /// </summary>
        private bool _isOpened;

        #endregion

        #region property

        public IViewSwitch ViewSwitch { get { return _viewSwitch; } }
        public ISelectSendToDialogViewModel SendToDialogViewModel { get { return _sendToDialogViewModel; } }
        public ISelectSendModeDialogViewModel SelectSendModeDialogViewModel { get { return _selectSendModeDialogViewModel; } }
        public INoteSessionViewModel NoteSessionViewModel { get; private set; }
        public CommandState CommitState { get; private set; }

        #endregion

        #region constructor/disposer

        public DesktopPageViewModel(
            IEventAggregator eventAggregator,
            IPrintService printService,
            IExceptionHandlingService exceptionHandlingService,
            IUserSessionService userSessionService,
            IUserSettingsRepository userSettingsRepository,
            ISelectNoteDialogViewModel selectNoteDialogViewModel,
            ISelectImageViewModel selectImageViewModel,
            ISelectMailViewModel selectMailViewModel,
            IShareViewModel shareViewModel,
            IEditDialogViewModel editDialogViewModel,
            ISelectSendToDialogViewModel sendToDialogViewModel,
            ISelectSendModeDialogViewModel selectSendModeDialogViewModel)
            : base(exceptionHandlingService)
        {
            _eventAggregator = eventAggregator;
            _printService = printService;
            // The pointer-state event is a private Prism PubSubEvent rather than one taken from
            // the aggregator, so only callers of SubscribePointerStateChangedEvent receive it.
            _pointerStateChangedEvent = new PubSubEvent<PointerState>();
            _exceptionHandlingService = exceptionHandlingService;
            _userSessionService = userSessionService;
            _userSettingsRepository = userSettingsRepository;
            _selectNoteDialogViewModel = selectNoteDialogViewModel;
            _selectImageViewModel = selectImageViewModel;
            _selectMailViewModel = selectMailViewModel;
            _shareViewModel = shareViewModel;
            _editDialogViewModel = editDialogViewModel;
            _sendToDialogViewModel = sendToDialogViewModel;
            _selectSendModeDialogViewModel = selectSendModeDialogViewModel;
            this.ShowCaptureToolsFlyout = FunctionSwitch.CreateNameOnly(CaptureRcResource.StartFlyoutShowCaptureTools, this.OnAskShowCaptureToolsConfirmation, this.OnConfirmed);

            // The subscription starts at construction, so video setting changes can arrive before
            // any note is open; the handler checks for that.
            _eventAggregator.GetEvent<VideoSettingChanged>().Subscribe(this.OnVideoSettingChanged);

            this.PermissionSet = new Permissions(this.SwitchCreatNoteEditState);
            this.CommitState = new CommandState(this.CommitCompleted, false);
            this.SignOutCommand = DelegateCommandEx.FromAsyncHandler(async () =>
            {
                // Sign-out goes ahead only when the confirmation step returns true; otherwise the
                // command ends without navigating.
                if (await PrepareSignOutWithConfirmAsync())
                {
                    ForceSignOut();
                }
            });
            // Attendance, copy, save and submit all run the same CommitExecuted handler.
            this.AttendanceCommand = DelegateCommandEx.FromAsyncHandler(this.CommitExecuted);
            this.CopyCommand = DelegateCommandEx.FromAsyncHandler(this.CommitExecuted);
            this.SaveCommand = DelegateCommandEx.FromAsyncHandler(this.CommitExecuted);
            this.SubmitCommand = DelegateCommandEx.FromAsyncHandler(this.CommitExecuted);
            this.SendToCommand = DelegateCommandEx.FromAsyncHandler(this.ExecuteSendTask);
            this.SendToHubCommand = DelegateCommandEx.FromAsyncHandler(this.ExecuteSendToHubTask);
        }

        private async void OnVideoSettingChanged(VideoSetting videoSetting)
        {
            // The refresh is skipped while a dialog or send state is set, so the card list is not
            // reloaded during those operations.
            if (this.DialogState.State != null) return;
            if (this.SendState.State != null) return;
            if (!this._isOpened) return;
            try
            {
                // BeginProcessing returns a disposable scope; the using block ends the progress
                // bar state even if the refresh throws.
                using (_viewSwitch.ShowProgressBarState.BeginProcessing())
                {
                    await this.NoteSessionViewModel.RefreshCardsAsync();
                }
            }
            catch (Exception exception)
            {
                // As an async void handler, this method's exceptions cannot reach the publisher,
                // so they are reported here.
                this.OnException(exception);
            }
        }

        #endregion

        #region sign out

        public async void ForceSignOut()
        {
            // The result of ProcessSignOutAsync picks the destination: true goes to the sign-in
            // page, false to the impersonate page.
            if (await this.ProcessSignOutAsync())
                this.NavigateToSignInPage();
            else
                this.NavigateToImpersonatePage();
        }

        #endregion

        #region initial loading

        /// <summary>ノートビュー世界を開く。</summary>
        public async void OpenNote()
        {
            // The whole sequence, dialogs included, runs inside a DialogState processing scope.
            using (this.DialogState.BeginProcessing())
            {
                try
                {
                    DialogResult<Guid> dialogResult;
                    // With a note already open, the dialog lists notes and receives this view
                    // model; otherwise it lists courses.
                    if (this.IsOpened)
                        dialogResult = await _selectNoteDialogViewModel.ShowDialogWithNotesAsync(_userSession, this);
                    else
                        dialogResult = await _selectNoteDialogViewModel.ShowDialogWithCoursesAsync(_userSession);
                    if (dialogResult.IsCancelled) return;

                    // Pending changes are saved with ignoreErrors true, so a failure there is
                    // reported and does not stop the new note from opening.
                    await this.SaveDirtyAsync(true);

                    var noteKey = dialogResult.Data;
                    using (_viewSwitch.ShowProgressBarState.BeginProcessing())
                    {
                        // Closing and opening share one progress bar scope, so the bar stays up
                        // for the whole swap.
                        await this.CloseNoteAsync();
                        await this.OpenNoteAsync(noteKey);
                    }
                }
                catch (DialogAbortedException)
                {
                }
                catch (OperationCanceledException)
                {
                    // The cancel and failure callbacks are dispatched to the UI thread; a
                    // DialogAbortedException above is swallowed without any callback.
                    UIThreadDispatcher.Dispatch(new Action(this.OnOpenNoteCanceled));
                }
                catch (Exception exception)
                {
                    // The failure callback runs only when HandleException returns true.
                    if (_exceptionHandlingService.HandleException(exception))
                        UIThreadDispatcher.Dispatch(new Action(this.OnOpenNoteFailed));
                }
            }
        }

        /// <summary>
        /// Unlike OpenNote, this always shows the course list, does not save or close the current
        /// note first, and lets exceptions reach the caller.
        /// </summary>
        public async Task SwitchNoteAsync()
        {
            var dialogResult = await _selectNoteDialogViewModel.ShowDialogWithCoursesAsync(_userSession);
            if (dialogResult.IsCancelled) return;
            var noteKey = dialogResult.Data;
            using (this.ShowProgressBarState.BeginProcessing())
            {
                await this.OpenNoteAsync(noteKey);
            }
        }

        /// <summary>
        /// The key returned by the creating-note dialog is opened directly; any failure goes to
        /// OnException.
        /// </summary>
        public async void AddNote()
        {
            try
            {
                var dialogResult = await _selectNoteDialogViewModel.ShowDialogWithCreatingNoteAsync(_userSession);
                if (dialogResult.IsCancelled) return;

                var noteKey = dialogResult.Data;
                using (this.ShowProgressBarState.BeginProcessing())
                {
                    await this.OpenNoteAsync(noteKey);
                }
            }
            catch (Exception exception)
            {
                this.OnException(exception);
            }
        }

        private async Task OpenNoteAsync(Guid noteKey)
        {
            await this.NoteSessionViewModel.OpenNoteAsync(noteKey);
        }

        #endregion

        #region admin task

        /// <summary>
        /// Saves by closing the current note and reopening it under the same key; does nothing when
        /// no note is open.
        /// </summary>
        public async Task SaveDirtyAsync(bool ignoreErrors)
        {
            // The key is captured before closing so the same note can be reopened afterwards.
            Guid? noteKey = null;
            try
            {
                if (this._isOpened)
                {
                    noteKey = this.NoteSessionViewModel.NoteKey;
                    using (this.ShowProgressBarState.BeginProcessing())
                    {
                        await this.CloseNoteAsync();
                        await this.OpenNoteAsync(noteKey.Value);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is never rethrown, whatever ignoreErrors says; it only marks
                // ShareState as cancelled.
                this.ShareState.SetCanceled(null);
            }
            catch (Exception exception)
            {
                // Other exceptions are reported and swallowed when ignoreErrors is true; otherwise
                // throw rethrows them with the original stack.
                if (ignoreErrors)
                    this.OnExceptionWithSetCanceled(exception);
                else
                    throw;
            }
        }

        #endregion

        #region card task

        public void CreatNewTextCard()
        {
            // The selected card, else the last card, is only checked for null, so no card is
            // created in a note with no cards.
            var c = this.NoteSessionViewModel.Cards.FirstOrDefault(x => x.IsSelected) ?? this.NoteSessionViewModel.Cards.LastOrDefault();
            if (c != null)
                CreateNewTextCard();
        }

        private async void CreateNewTextCard()
        {
            try
            {
                // The flag is set before the add call, so it is already true when the new card
                // arrives.
                this.SelectAddedTextCard = true;

                await this.NoteSessionViewModel.AddTextCardAsync("");
            }
            catch (Exception e)
            {
                this.OnException(e);
            }
        }

        #endregion

        public void OnPrintInitiated(PrintDocumentModel printDocumentModel)
        {
            // The attendance number of the open session goes to the print service along with the
            // document.
            long attendanceId = this.NoteSessionViewModel.Attendance.Number;

            this._printService.SetPrintDoc(printDocumentModel, attendanceId);
        }

        #region frame commands

        public async Task EditPictureCard(EditCardFrameCommandArgs args)
        {
            if (!this.IsOpened) return;

            var cardViewModel = (CardViewModel)args.ViewModel;

            var result =
                await
                this._editDialogViewModel.ShowDialogAsync(this.NoteSessionViewModel, cardViewModel, args);

            // Drawing settings are saved and the desktop updated even when the dialog was
            // cancelled.
            this.SaveContentDrawingSettings();
            args.UpdateDesktop();

            // Copying happens only when the dialog was not cancelled, a copy was requested and a
            // root card was given.
            if (result.IsCancelled || !result.Data.IsCopyCardsRequested || result.Data.CopyCardRoot == null)
                return;

            var newCardList = new List<CardViewModel>();
            CardViewModel child = null;
            // Walks the root's whole series from its top card to its end, cloning each card with a
            // new id and with its author reset.
            foreach (var parent in result.Data.CopyCardRoot.GetTopOfSeries().EnumerateUntilEndOfSeries())
            {
                var clone = parent.ReId();
                clone.ResetAuthor();

                if (child != null)
                {
                    // Each clone is joined after the previous clone; the option follows whether
                    // the original's link to its previous card is a different group. For A, B, C:
                    // A' has no predecessor, B' joins A' using B's flag, then C' joins B'.
                    child.TryConnectTo(
                        clone,
                        false,
                        parent.Prev.AsDifferentGroup ? ConnectingOption.OverrideDifferentGroup : ConnectingOption.OverrideSameGroup);
                }
                newCardList.Add(clone);
                child = clone;
            }

            // All clones are added in one call once the chain is built.
            await NoteSessionViewModel.AddCopiedCardsAsync(newCardList);
        }

        public async Task PublishCardsToSetteeUsers(CardsUploadingArgs args)
        {
            try
            {
                if (!this.IsOpened)
                {
                    args.IsCanceled = true;
                    return;
                }

                // The send-mode dialog appears only when the server supports multi-submission and
                // the current role is teacher.
                ServerCapabilities capabilities = _userSessionService.ServerCapabilities;

                if (capabilities.IsMultiSubmissionSupported && CurrentRole == Role.Teacher)
                {
                    var recipientModeThroughDialog = await _selectSendModeDialogViewModel.ShowSelectSendModeDialogAsync();
                    if (recipientModeThroughDialog.IsCancelled)
                    {
                        args.IsCanceled = true;

                        return;
                    }

                    // A true result shares the cards with everyone and skips the recipient dialog.
                    if (recipientModeThroughDialog.Data)
                    {
                        this.NoteSessionViewModel.ShareWithAll(args.Cards.Select(item => (CardViewModel)item));

                        return;
                    }
                }

                var sendModel = _userSessionService.SignedInUser.PersonalUser;

                List<RemoteUser> recipientTeachers;
                List<RemoteUser> recipientStudents;
                IEnumerable<long> ghostRecipientIds;
                using (this.ShowProgressBarState.BeginProcessing())
                {
                    // Recipient ids saved earlier for this user and course are restored and passed
                    // to the recipient dialog.
                    ghostRecipientIds = _userSettingsRepository.RestoreSendTo(
                        _userSessionService.SignedInUser,
                        this.NoteSessionViewModel.Header.RemoteCourseId);

                    // Course data is refreshed before teachers and students are listed, all under
                    // one progress bar scope.
                    await NoteSessionViewModel.UpdateCourseDataAsync(CancellationToken.None);
                    recipientTeachers = await NoteSessionViewModel.ListRecipientTeachersAsync();
                    recipientStudents = await this.NoteSessionViewModel.ListRecipientStudentsAsync();
                }

                var dialogResult = await _sendToDialogViewModel.ShowDialogAsync(
                    sendModel,
                    recipientTeachers,
                    recipientStudents,
                    ghostRecipientIds);
                if (dialogResult.IsCancelled)
                {
                    args.IsCanceled = true;
                    return;
                }

                var recipients = dialogResult.Data;

                // A null recipient list is handled the same as a cancelled dialog.
                if (recipients == null)
                {
                    args.IsCanceled = true;
                    return;
                }

                using (this.ShowProgressBarState.BeginProcessing())
                {
                    // The chosen ids are stored before sharing, so the next send in this course
                    // restores them.
                    _userSettingsRepository.SaveSendTo(
                        this._userSessionService.SignedInUser,
                        this.NoteSessionViewModel.Header.RemoteCourseId,
                        recipients.Select(entry => entry.Id));
                    NoteSessionViewModel.Share(args.Cards.Select(item => (CardViewModel)item), recipients);
                }
            }
            catch
            {
                // Any failure marks the upload as cancelled and is then rethrown, so the caller
                // sees both.
                args.IsCanceled = true;
                throw;
            }
        }

        #endregion

        #region notification

        /// <summary>
        /// Built in the constructor around SwitchCreatNoteEditState.
        /// </summary>
        public Permissions PermissionSet { get; private set; }

        #endregion

        #region user task

        public void RestoreDisplayRole()
        {
            NoteSessionViewModel.ClearSelection();
        }

        protected override void NavigateToHerePage()
        {
            base.NavigateToHerePage();

            // After the base navigation, desktop synchronize runs only when its CanExecute allows;
            // the cast to ICommand reaches Execute.
            if (this.PermissionSet.DesktopSynchronize.CanExecute(null))
                (this.PermissionSet.DesktopSynchronize as ICommand).Execute(null);
        }

        #endregion

        #region selection

        public void SelectAll()
        {
            NoteSessionViewModel.SelectAll();
        }

        public void ClearSelection()
        {
            NoteSessionViewModel.ClearSelection();
        }

        #endregion

        #region PointerState

        private PubSubEvent<PointerState> _pointerStateChangedEvent;
        public SubscriptionToken SubscribePointerStateChangedEvent(Action<PointerState> action)
        {
            // Handlers run on the publisher's thread, and with keepSubscriberReferenceAlive false
            // Prism keeps only weak references, so a subscriber nothing else holds may stop
            // receiving events.
            return _pointerStateChangedEvent.Subscribe(action, ThreadOption.PublisherThread, false);
        }

        public void UnsubscribePointerStateChangedEvent(SubscriptionToken token)
        {
            _pointerStateChangedEvent.Unsubscribe(token);
        }

        private PointerState _pointerState;
        public PointerState PointerState
        {
            get
            {
                return this._pointerState;
            }
            set
            {
                // Publishes only on a real change; setting the same value again raises nothing.
                if (this._pointerState != value)
                {
                    this._pointerState = value;
                    this.OnPointerStateChanged();
                }
            }
        }

        private void OnPointerStateChanged()
        {
            this._pointerStateChangedEvent.Publish(this.PointerState);
        }

        #endregion
    }
}
