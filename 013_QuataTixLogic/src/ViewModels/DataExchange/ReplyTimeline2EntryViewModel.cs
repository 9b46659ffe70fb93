/*
 * A reply entry in a timeline, adapted for binding. The constructor turns the entry value into a
 * TimelineDocumentPreviewSourceViewModel that serves as both the thumbnail and the preview
 * content, and every text property reads straight from the entry value. The click command hands
 * the screen rect of the clicked item to the preview source and awaits the injected preview
 * function. It clears the rect afterwards, whether the preview returns normally or throws.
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
    public sealed class ReplyTimeline2EntryViewModel : BindableBase, ITimeline2EntryViewModel
    {
        public ReplyTimeline2EntryViewModel(
            long timelineId, DateTimeOffset timestamp, ActivityType activityType,
            ReplyTimeline2EntryValue entryValue, bool isNewItem,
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

            // 元投稿者がログインユーザーの場合リアルタイムの名前を表示する
            var user = this.ActivityType == ActivityType.Submitted
                ? entryValue.ResolvedAuthor
                : entryValue.ResolvedReplyUser;

            // A submitted entry gets no user tag. Other activity types tag the replying user by id
            // and display name.
            var userTag = this.ActivityType == ActivityType.Submitted
                ? null
                : new UserTag(_entryValue.ReplyUserId, _entryValue.ReplyUserDisplayName);

            // The author is hidden only when the activity is Submitted and the entry asks for it.
            // ReplyToText and ShowPreviewAsync repeat this same test, so change all three
            // together.
            var hideAuthor = this.ActivityType == ActivityType.Submitted && _entryValue.HideAuthor;

            // The preview source is built once and shared by ThumbnailSource, Validate and the
            // preview dialog. The snapshot id is passed to SnapshotAt without any check.
            _sourceViewModel = new TimelineDocumentPreviewSourceViewModel(
                entryValue.PreparedDocument,
                DocumentAttachment.SnapshotAt(entryValue.SnapshotId),
                user,
                userTag,
                hideAuthor,
                resourceLoader, clipViewModelFactory, noteSession);

            // The handler receives the screen rect of the clicked item as the command parameter.
            this.ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(
                new ProcessState(), this.ShowPreviewAsync);
        }

        private readonly DateTimeOffset _timestamp;
        private readonly ReplyTimeline2EntryValue _entryValue;
        private readonly ServerClock _serverClock;
        private readonly INoteSession _noteSession;
        private readonly IResourceLoader _resourceLoader;
        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
        private readonly TimelineDocumentPreviewSourceViewModel _sourceViewModel;

        public System.Windows.Input.ICommand ClickCommand { get; }

        public IDXThumbnailSource ThumbnailSource {
			get {
				return _sourceViewModel;
			}
		}
        /// <summary>
        /// True only for two or more pages: a count of 1 gives false and a count of 2 gives true.
        /// </summary>
        public bool HasMultipleFrames => _entryValue.DocumentPageCount > 1;

        /// <summary>
        /// A null ResolvedReplyUser makes the left side null, and null never equals Role.Teacher,
        /// so the result is false.
        /// </summary>
        public bool FromTeacher => _entryValue.ResolvedReplyUser?.Role == Role.Teacher;

        /// <summary>
        /// Recomputed against ServerNow on every read. This class raises no change notification
        /// when the time passes.
        /// </summary>
        public string TimestampText => TimelineHelper.GetTimestampText(_resourceLoader, _timestamp, _serverClock.ServerNow);

        public string Title => _entryValue.ReplyUserDisplayName;

        public long TimelineId { get; }
        public ActivityType ActivityType { get; }
        public bool IsNewItem { get; }

        public string DocumentTitle => _entryValue.SubmissionMessage;

        /// <summary>
        /// Shows the localized "no name" text when the author is hidden, otherwise the author's
        /// display name.
        /// </summary>
        public string ReplyToText => (this.ActivityType == ActivityType.Submitted && _entryValue.HideAuthor)
            ? _resourceLoader.GetString("Code_NoName") : _entryValue.AuthorDisplayName;

        public void Validate()
        {
            _sourceViewModel.Validate();
        }

        private async Task ShowPreviewAsync(IKnownScreenRect knownScreenRect)
        {
            // With no preview function, a click does nothing.
            if (_documentPreviewFunc != null)
            {
                // The rect stays on the shared preview source only while the preview is awaited.
                _sourceViewModel.OriginRectProxy.Value = knownScreenRect;
                try
                {
                    var hideAuthor = this.ActivityType == ActivityType.Submitted && _entryValue.HideAuthor;
                    var args = new DocumentPreviewDialogArgs(_sourceViewModel, true, false, hideAuthor);
                    await _documentPreviewFunc(args);
                }
                finally
                {
                    // Runs even when the preview throws, so no stale rect stays behind for the
                    // next click.
                    _sourceViewModel.OriginRectProxy.Value = null;
                }
            }
        }
    }
}
