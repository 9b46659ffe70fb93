/*
 * Presents a submission entry on the timeline and opens its document preview on click. The
 * constructor builds one preview source from the prepared document, an optional snapshot and the
 * resolved author. The thumbnail, Validate and the click handler all reuse that source. The click
 * handler keeps the clicked element's screen rect on the source only while the injected callback
 * is awaited, then clears it.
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
	public sealed class SubmissionTimeline2EntryViewModel : BindableBase, ITimeline2EntryViewModel {
		private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
		private readonly SubmissionTimeline2EntryValue _entryValue;
		private readonly INoteSession _noteSession;
		private readonly IResourceLoader _resourceLoader;
		private readonly ServerClock _serverClock;
		private readonly TimelineDocumentPreviewSourceViewModel _sourceViewModel;
		private readonly DateTimeOffset _timestamp;

		public SubmissionTimeline2EntryViewModel(long timelineId, DateTimeOffset timestamp, ActivityType activityType, SubmissionTimeline2EntryValue entryValue, bool isNewItem, ServerClock serverClock, INoteSession noteSession, IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ICardClipViewModelFactory clipViewModelFactory, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc) {
			this._timestamp = timestamp;
			this._entryValue = entryValue;
			this._serverClock = serverClock;
			this._noteSession = noteSession;
			this._resourceLoader = resourceLoader;
			this._documentPreviewFunc = documentPreviewFunc;
			this.TimelineId = timelineId;
			this.ActivityType = activityType;
			this.IsNewItem = isNewItem;
			// A submission without a snapshot id gets DocumentAttachment.Nothing rather than a
			// snapshot attachment.
			DocumentAttachment attachment = entryValue.SnapshotId.HasValue ? DocumentAttachment.SnapshotAt(entryValue.SnapshotId.Value) : DocumentAttachment.Nothing;
			// The owner is the resolved author with no user tag. Hiding applies only when the
			// entry was received and HideAuthor is set.
			this._sourceViewModel = new TimelineDocumentPreviewSourceViewModel(entryValue.PreparedDocument, attachment, entryValue.ResolvedAuthor, null, (activityType == ActivityType.Received && entryValue.HideAuthor), resourceLoader, clipViewModelFactory, noteSession);
			this.ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(new ProcessState(), new Func<IKnownScreenRect, Task>(this.ShowPreviewAsync), null);
		}

		public ICommand ClickCommand {
			get;
		}

		public IDXThumbnailSource ThumbnailSource => _sourceViewModel;

		/// <summary>
		/// True only for two or more pages.
		/// </summary>
		public bool HasMultipleFrames => this._entryValue.DocumentPageCount > 1;

		/// <summary>
		/// A null resolved author makes the null-conditional yield null, so this is false.
		/// </summary>
		public bool FromTeacher => this._entryValue.ResolvedAuthor?.Role == Models.Remote.Role.Teacher;

		public string TimestampText => TimelineHelper.GetTimestampText(this._resourceLoader, this._timestamp, this._serverClock.ServerNow);

		public string Title {
			get {
				// A localized placeholder replaces the name only for received entries with
				// HideAuthor. Sent entries show the author's name even when the flag is set.
				if ((this.ActivityType == ActivityType.Received) && this._entryValue.HideAuthor) {
					return this._resourceLoader.GetString("Code_NoName");
				}
				return this._entryValue.AuthorDisplayName;
			}
		}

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

		public void Validate() {
			this._sourceViewModel.Validate();
		}

		private async Task ShowPreviewAsync(IKnownScreenRect knownScreenRect) {
			// No callback means the click is a no-op and the origin rect stays untouched.
			if(this._documentPreviewFunc == null) {
				return;
			}
			this._sourceViewModel.OriginRectProxy.Value = knownScreenRect;
			try {
				// Passes the same hiding rule the constructor used, so the preview hides the
				// author exactly when the thumbnail source does.
				DocumentPreviewDialogArgs args = new DocumentPreviewDialogArgs(this._sourceViewModel, true, false, (this.ActivityType == ActivityType.Received && this._entryValue.HideAuthor));
				await this._documentPreviewFunc(args);
			}
			finally {
				// Cleared in finally, so a throwing callback still leaves no stale rect on the
				// shared source.
				this._sourceViewModel.OriginRectProxy.Value = null;
			}
		}
	}
}
