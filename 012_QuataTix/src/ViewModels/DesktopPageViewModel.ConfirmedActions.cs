/*
 * Runs the desktop page's actions once the user has confirmed them: uploading cards, sending back
 * clips from a timeline, taking in submissions, submitting cards to a chosen submission, sharing
 * from the material box, previewing student submissions and taking in distributed cards. Most
 * methods first check IsOpened, await a dialog on the current note session, and on a non-cancelled
 * result append the returned clips to the note session. Each append runs inside a using block on
 * the progress bar state, so the bar is released even if an append throws. Upload paths report a
 * skipped upload by setting IsCanceled on their args.
 */
using DravoNia;
using DravoNia.UI;
using QuataTix.Exceptions;
using QuataTix.Models.Cards;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Print;
using DravoNia.UI.Desktop;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.Desktop;
using Unity;
using Prism.Events;
using Prism.Windows.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace QuataTix.ViewModels
{
	public sealed partial class DesktopPageViewModel : ViewModelBase, IDesktopPageViewModel, QuataTix.ViewModels.SelectNote.ICurrentNoteProxy, QuataTix.Services.Print.IPrintCallback
	{
		/// <summary>
		/// Picks the upload path from the signed-in user's server capabilities; when the page is
		/// not open it only marks the upload as canceled so the caller knows nothing was sent.
		/// </summary>
		private async Task DoConfirmedMaterialAttachment(CardsUploadingArgs args)
		{
			if (this.IsOpened)
			{
				ISignedInUser signedInUser = this._userSessionService.SignedInUser;
				ServerCapabilities capabilities = signedInUser.GetCapabilities();
				if (capabilities.IsMaterialBoxUploadDestinationSelectable)
				{
					await this.UploadAsFolderSelect(args);
				}
				else
				{
					// Without a selectable destination, only teachers can upload as material;
					// every other role gets NotSupportedServerVersionApiException.
					if (signedInUser.PersonalUser.Role != Role.Teacher)
					{
						throw new NotSupportedServerVersionApiException();
					}
					await this.UploadAsMaterial(args);
				}
			}
			else
			{
				args.IsCanceled = true;
			}
		}

		private async Task DoConfirmedQuickSendback()
		{
			if (this.IsOpened)
			{
				ServerCapabilities capabilities = this._userSessionService.SignedInUser.GetCapabilities();
				DialogResult<CardClip> dialogResult;
				// Servers that support quick sendback get the newer timeline dialog; all others
				// fall back to the share timeline dialog, and both yield a CardClip result.
				if (capabilities.IsQuickSendbackSupported)
				{
					dialogResult = await this._timeline2DialogViewModel.ShowTimelineDialogAsync(this.NoteSessionViewModel.Session);
				}
				else
				{
					dialogResult = await this._shareTimelineDialogViewModel.ShowShareTimelineAsync(this.NoteSessionViewModel.Session);
				}
				DialogResult<CardClip> dialogResult2 = dialogResult;
				// The timeline badge is cleared whether or not the dialog was cancelled, since the
				// user has opened the timeline either way.
				this.NoteSessionViewModel.ClearTimelineBadge();
				if (!dialogResult2.IsCancelled)
				{
					using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
					{
						// The clip is placed with the fixed key "Share", and neither the author is
						// hidden nor the append cancellable.
						await this.NoteSessionViewModel.AppendClipAsync(dialogResult2.Data, false, false, "Share", CancellationToken.None);
					}
				}
			}
		}

		private async Task DoConfirmedSubmission(string key)
		{
			if (this.IsOpened)
			{
				SubmissionDialogViewModel submissionDialogViewModel = this._submissionDialogViewModel;
				var session = this.NoteSessionViewModel.Session;
				DialogResult<IEnumerable<SubmittedDocumentData>> dialogResult = await submissionDialogViewModel.ShowDialogAsync(session);
				// Drawing settings are saved as soon as the dialog closes, before the result is
				// checked, so they are kept even on cancel.
				this.SaveAnnotationDrawingSettings();
				if (this.CurrentRole == Role.Teacher)
				{
					// Only the teacher's recent-submission counter is reset on viewing.
					this.NoteSessionViewModel.ResetRecentSubmittedCount();
				}
				if (!dialogResult.IsCancelled)
				{
					using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
					{
						// Submissions are appended one at a time in dialog order, each keeping its
						// own HideAuthor flag and sharing the caller's key.
						foreach (SubmittedDocumentData current in dialogResult.Data)
						{
							await this.NoteSessionViewModel.AppendClipAsync(current.Data, current.HideAuthor, false, key, CancellationToken.None);
						}
					}
				}
			}
		}

		private async Task DoConfirmedSubmissionToSelected(CardsUploadingArgs args)
		{
			if (this.IsOpened)
			{
				DialogResult<SubmissionTag> dialogResult = await this._selectSubmissionDialogViewModel.ShowDialogAsync(this.NoteSessionViewModel.Session);
				if (dialogResult.IsCancelled)
				{
					args.IsCanceled = true;
				}
				else
				{
					// Cards are unwrapped from their view models, so every item in args.Cards must
					// be a CardViewModel for the cast to succeed.
					IEnumerable<ICard> cards = args.Cards.Select(item => ((CardViewModel)item).Card);
					this._noteSessionViewModel.Session.SubmitCardsToSelected(dialogResult.Data, cards);
				}
			}
		}

		private async Task DoConfirmedScreenShare()
		{
			if (this.IsOpened)
			{
				DialogResult<CardClip> dialogResult = await this._materialBoxDialogViewModel.ShowDialogAsync(this.NoteSessionViewModel.Session);
				if (!dialogResult.IsCancelled)
				{
					using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
					{
						await this.NoteSessionViewModel.AppendClipAsync(dialogResult.Data, false, false, "Material", CancellationToken.None);
					}
				}
			}
		}

		private async Task DoConfirmedStudentSubmissionPreview()
		{
			// Unlike the other actions, this one checks no IsOpened; it needs the teacher role and
			// at least one submission that is not closed.
			if (this.CurrentRole == Role.Teacher && !(this.NoteSessionViewModel.OpenSubmissionInfo == OpenSubmissionInfo.AllClosed))
			{
				bool isMultiSubmit = this.NoteSessionViewModel.OpenSubmissionInfo.IsMultiSubmissionSupported;
				OpenSubmissionTag directPreviewSubmissionTag = this.NoteSessionViewModel.OpenSubmissionInfo.DirectPreviewSubmissionTag;
				ShowSubmissionPreviewArgs args = new ShowSubmissionPreviewArgs(this.NoteSessionViewModel.Session, this._isScreenSharing, this.NoteSessionViewModel.OpenSubmissionInfo.ServerClock, directPreviewSubmissionTag.SubmissionNumber, directPreviewSubmissionTag.SubmissionMessage, directPreviewSubmissionTag.ExpiryDate, true, RevealAnswer.No, directPreviewSubmissionTag.HasSubmitted, isMultiSubmit);
				DialogResult<IEnumerable<SubmittedDocumentData>> dialogResult = await this._submissionDialogViewModel.ShowDirectPreviewDialogAsync(args, this.NoteSessionViewModel.Session);
				if (!dialogResult.IsCancelled)
				{
					using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
					{
						// Multi-submission sessions place clips under "TeachersSubmit", single
						// ones under "Students".
						string key = isMultiSubmit ? "TeachersSubmit" : "Students";
						foreach (SubmittedDocumentData current in dialogResult.Data)
						{
							await this.NoteSessionViewModel.AppendClipAsync(current.Data, current.HideAuthor, false, key, CancellationToken.None);
						}
					}
				}
			}
		}

		private async Task DoConfirmedTimelineDistribution()
		{
			if (this.IsOpened)
			{
				DialogResult<CardClip> dialogResult = await this._submissionTimelineDialogViewModel.ShowSubmissionTimelineAsync(this.NoteSessionViewModel.Session);
				// The unread distributed count is cleared after the dialog, even when it was
				// cancelled.
				this.NoteSessionViewModel.ClearUnreadDistributedCount();
				if (!dialogResult.IsCancelled)
				{
					using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
					{
						// The placement key is taken from DistributedCardEntranceSpot rather than
						// a fixed string.
						await this.NoteSessionViewModel.AppendClipAsync(dialogResult.Data, false, false, this.NoteSessionViewModel.DistributedCardEntranceSpot, CancellationToken.None);
					}
				}
			}
		}
	}
}
