/*
 * Wraps one reply entry of the timeline for display and opens its document preview on click. The
 * constructor reads the activity direction to choose whose user is shown and whether the author is
 * hidden. It then builds a single preview source, which the thumbnail, Validate and the click
 * handler all share. On click, the clicked element's screen rect is stored on that source only
 * while the injected preview callback is awaited.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.ViewModels.DataExchange {
	public sealed class ReplyTimeline2EntryViewModel : BindableBase, ITimeline2EntryViewModel {
		private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
		private readonly ReplyTimeline2EntryValue _entryValue;
		private readonly INoteSession _noteSession;
		private readonly IResourceLoader _resourceLoader;
		private readonly ServerClock _serverClock;
		private readonly TimelineDocumentPreviewSourceViewModel _sourceViewModel;
		private readonly DateTimeOffset _timestamp;

		public ReplyTimeline2EntryViewModel(long timelineId, DateTimeOffset timestamp, ActivityType activityType, ReplyTimeline2EntryValue entryValue, bool isNewItem, ServerClock serverClock, INoteSession noteSession, IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ICardClipViewModelFactory clipViewModelFactory, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc) {
			this._timestamp = timestamp;
			this._entryValue = entryValue;
			this._serverClock = serverClock;
			this._noteSession = noteSession;
			this._resourceLoader = resourceLoader;
			this._documentPreviewFunc = documentPreviewFunc;
			this.TimelineId = timelineId;
			this.ActivityType = activityType;
			this.IsNewItem = isNewItem;
			// Received replies show the original author as owner; any other activity type shows
			// the user who wrote the reply.
			var ownerUser = activityType == ActivityType.Received ? entryValue.ResolvedAuthor : entryValue.ResolvedReplyUser;
			// Only non-received entries get a user tag, built from the reply user's id and display
			// name; received entries pass null.
			var ownerTag = activityType == ActivityType.Received ? null : new QuataTix.Models.Cards.Metadata.UserTag(this._entryValue.ReplyUserId, this._entryValue.ReplyUserDisplayName, null);
			// Hiding needs both a received entry and HideAuthor; for other directions the stored
			// flag is ignored and this is false.
			var hideAuthor = activityType == ActivityType.Received && this._entryValue.HideAuthor;
			// Built once here, so ThumbnailSource, Validate and ShowPreviewAsync all work on this
			// same instance.
			this._sourceViewModel = new TimelineDocumentPreviewSourceViewModel(entryValue.PreparedDocument, DocumentAttachment.SnapshotAt(entryValue.SnapshotId), ownerUser, ownerTag, hideAuthor, resourceLoader, clipViewModelFactory, noteSession);
			// The command hands the clicked element's screen rect to ShowPreviewAsync.
			this.ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(new ProcessState(), new Func<IKnownScreenRect, Task>(this.ShowPreviewAsync), null);
		}

		public ICommand ClickCommand {
			get;
		}

		public IDXThumbnailSource ThumbnailSource => _sourceViewModel;

		/// <summary>
		/// A count of zero or one page gives false; two or more gives true.
		/// </summary>
		public bool HasMultipleFrames => this._entryValue.DocumentPageCount > 1;

		/// <summary>
		/// Checks the replying user's role, not the author's; a null resolved user compares null
		/// with Teacher and gives false.
		/// </summary>
		public bool FromTeacher => this._entryValue.ResolvedReplyUser?.Role == Models.Remote.Role.Teacher;

		public string TimestampText => TimelineHelper.GetTimestampText(this._resourceLoader, this._timestamp, this._serverClock.ServerNow);

		public string Title => this._entryValue.ReplyUserDisplayName;

		public long TimelineId {
			get;
		}

		public ActivityType ActivityType {
			get;
		}

		public bool IsNewItem {
			get;
		}

		public string DocumentTitle => this._entryValue.SubmissionMessage;

		public string ReplyToText {
			get {
				// Received entries with HideAuthor set return a localized placeholder instead of
				// the replied-to author's name.
				if((this.ActivityType == ActivityType.Received) && this._entryValue.HideAuthor) {
					return this._resourceLoader.GetString("Code_NoName");
				}
				return this._entryValue.AuthorDisplayName;
			}
		}

		public void Validate() {
			this._sourceViewModel.Validate();
		}

		private async Task ShowPreviewAsync(IKnownScreenRect knownScreenRect) {
			// Without a callback the click does nothing, and the origin rect is left as it was.
			if(this._documentPreviewFunc == null) {
				return;
			}
			this._sourceViewModel.OriginRectProxy.Value = knownScreenRect;
			try {
				// Same hiding rule as in the constructor, so the preview and the thumbnail source
				// agree on hiding the author.
				var hideAuthor = this.ActivityType == ActivityType.Received && this._entryValue.HideAuthor;
				DocumentPreviewDialogArgs args = new DocumentPreviewDialogArgs(this._sourceViewModel, true, false, hideAuthor);
				await this._documentPreviewFunc(args);
			}
			finally {
				// Runs even when the callback throws, so a rect from an earlier click is not left
				// on the shared source.
				this._sourceViewModel.OriginRectProxy.Value = null;
			}
		}
	}
}
