/*
 * A submission entry in the timeline, adapted for binding. The constructor builds one preview
 * source from the prepared document, an optional snapshot and the resolved author, and that object
 * serves as both thumbnail and dialog content. Author hiding applies only to Received activity,
 * and the title, the preview source and the dialog arguments all test it the same way. A click
 * stores the clicked rect on the preview source, awaits the injected preview function, then clears
 * the rect.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml;
using DravoNia.UI.DX;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Remote;
using DravoNia.UI;
using DravoNia.UI.Lite;
using DravoNia.Foundation;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Services.Sessions;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class SubmissionTimeline2EntryViewModel : BindableBase, ITimeline2EntryViewModel
    {
        public SubmissionTimeline2EntryViewModel(
            long timelineId, DateTimeOffset timestamp, ActivityType activityType,
            SubmissionTimeline2EntryValue entryValue, bool isNewItem,
            ServerClock serverClock, INoteSession noteSession, IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory, ICardClipViewModelFactory clipViewModelFactory,
            Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc)
        {
            _timestamp = timestamp;
            _entryValue = entryValue;
            _serverClock = serverClock;
            _noteSession = noteSession;
            _resourceLoader = resourceLoader;
            _documentPreviewFunc = documentPreviewFunc;

            TimelineId = timelineId;
            this.ActivityType = activityType;
            this.IsNewItem = isNewItem;

            // Without a snapshot id the attachment is DocumentAttachment.Nothing rather than a
            // snapshot.
            var snapshot = entryValue.SnapshotId.HasValue
                ? DocumentAttachment.SnapshotAt(entryValue.SnapshotId.Value)
                : DocumentAttachment.Nothing;

            // The author is passed with no user tag. Hiding is on only for Received entries that
            // ask for it.
            _sourceViewModel = new TimelineDocumentPreviewSourceViewModel(
                entryValue.PreparedDocument,
                snapshot,
                entryValue.ResolvedAuthor,
                null,
                this.ActivityType == ActivityType.Received && entryValue.HideAuthor,
                resourceLoader, clipViewModelFactory, noteSession);

            // The command parameter is the screen rect of the clicked item.
            this.ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(
                new ProcessState(), this.ShowPreviewAsync);
        }

        private readonly DateTimeOffset _timestamp;
        private readonly SubmissionTimeline2EntryValue _entryValue;
        private readonly ServerClock _serverClock;
        private readonly INoteSession _noteSession;
        private readonly IResourceLoader _resourceLoader;
        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
        private readonly TimelineDocumentPreviewSourceViewModel _sourceViewModel;

        public System.Windows.Input.ICommand ClickCommand { get; }

        public IDXThumbnailSource ThumbnailSource => _sourceViewModel;

        /// <summary>
        /// True only when the page count is at least 2.
        /// </summary>
        public bool HasMultipleFrames => _entryValue.DocumentPageCount > 1;

        /// <summary>
        /// A null ResolvedAuthor yields false, because the null comparison never matches Teacher.
        /// </summary>
        public bool FromTeacher => _entryValue.ResolvedAuthor?.Role == Role.Teacher;

        /// <summary>
        /// Re-evaluated on each read against ServerNow. No change notification is raised here.
        /// </summary>
        public string TimestampText => TimelineHelper.GetTimestampText(_resourceLoader, _timestamp, _serverClock.ServerNow);

        /// <summary>
        /// Same hiding rule as the preview source. A hidden author shows the localized "no name"
        /// string.
        /// </summary>
        public string Title => (this.ActivityType == ActivityType.Received && _entryValue.HideAuthor)
            ? _resourceLoader.GetString("Code_NoName") : _entryValue.AuthorDisplayName;

        public long TimelineId { get; }
        public ActivityType ActivityType { get; }
        public bool IsNewItem { get; }

        public string DocumentTitle => _entryValue.SubmissionMessage;

        public void Validate()
        {
            _sourceViewModel.Validate();
        }

        private async Task ShowPreviewAsync(IKnownScreenRect knownScreenRect)
        {
            // No preview function means the click is ignored.
            if (_documentPreviewFunc != null)
            {
                // The rect is published for the duration of the awaited preview only.
                _sourceViewModel.OriginRectProxy.Value = knownScreenRect;
                try
                {
                    var args = new DocumentPreviewDialogArgs(
                        _sourceViewModel, true, false,
                        this.ActivityType == ActivityType.Received && _entryValue.HideAuthor);
                    await _documentPreviewFunc(args);
                }
                finally
                {
                    // Cleared in finally so that a failed preview leaves no rect behind.
                    _sourceViewModel.OriginRectProxy.Value = null;
                }
            }
        }
    }
}
