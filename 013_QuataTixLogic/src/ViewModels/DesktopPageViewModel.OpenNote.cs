/*
 * Opens a course note for the desktop page while reporting progress on a waiting dialog. There are
 * two entry paths: a regular open, and an open that first copies a note stored in an incompatible
 * format. Both obtain an INoteSession from the user session and pass it to LoadNoteSessionAsync.
 * That method builds and loads the note session view model, attaches screen-sharing and
 * screen-lock handlers, subscribes the panels, and then marks the page opened. If either entry
 * path fails, it closes the note and rethrows.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.SelectNote;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels
{
	/// <summary>
	/// デスクトップページのViewModelを定義します。
	/// </summary>
	public sealed partial class DesktopPageViewModel : ViewModel, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
	{
		/// <summary>
		/// 教材ノートのセッションを開きます。
		/// </summary>
		/// <param name="waitingDialog">待機ダイアログの ViewModel。</param>
		/// <param name="localNoteId">ローカルノートの ID。</param>
		private async Task OpenNoteAsync(WaitingDialogViewModel waitingDialog, Guid localNoteId)
		{
			try
			{
				waitingDialog.ProgressPercentage = 0d;

				//
				// バージョンの競合を解決
				//
				NoteConflictState conflictState = await this._userSession.GetNoteConflictStateAsync(localNoteId, waitingDialog.CancellationToken);
				// On a version conflict, the note is fetched and the conflict resolved with
				// CancellationToken.None, so cancelling the dialog cannot interrupt these two
				// steps. The notification is shown afterwards.
				if (conflictState == NoteConflictState.VersionConflict)
				{
					await this._userSession.GetCourseNoteAsync(localNoteId, CancellationToken.None);
					await this._userSession.ResolveNoteVersionConflictAsync(localNoteId, CancellationToken.None);
					this.Notification.Show();
				}

				//
				// ノートセッションを取得
				//
				INoteSession noteSession = await this._userSession.GetNoteSessionAsync(localNoteId, waitingDialog.CancellationToken, new Progress<AmountOfDataTransferred>(amountOfData =>
				{
					// Progress reports are ignored once the page's WaitingDialogViewModel property
					// becomes null. Otherwise the captured dialog switches to the downloading
					// message and shows the reported percentage.
					if (this.WaitingDialogViewModel == null)
						return;
					waitingDialog.Message = this._resourceLoader.GetString("Code_DownloadingNoteMessage");
					waitingDialog.ProgressPercentage = amountOfData.Percentage;
				}));

				await this.LoadNoteSessionAsync(waitingDialog, noteSession);
			}
			catch (Exception)
			{
				// Closing here tears down whatever part of the open completed before the
				// exception. The same exception is then rethrown to the caller.
				await this.CloseNoteAsync();
				throw;
			}
		}

		/// <summary>
		/// 互換性のないフォーマットの教材ノートを複製してセッションを開きます。
		/// </summary>
		/// <param name="waitingDialog">待機ダイアログの ViewModel。</param>
		/// <param name="localNoteId">ローカルノートの ID。</param>
		private async Task OpenIncompatibleNoteAsync(WaitingDialogViewModel waitingDialog, Guid localNoteId)
		{
			try
			{
				// This notice stays visible only until the first progress report replaces it with
				// the downloading message.
				waitingDialog.Message = this._resourceLoader.GetString("Code_IncompatibleNoteFormat");
				waitingDialog.ProgressPercentage = 0d;

				//
				// ノートを複製してセッションを取得
				//
				INoteSession noteSession = await this._userSession.CopyIncompatibleNoteAsync(localNoteId, waitingDialog.CancellationToken, new Progress<AmountOfDataTransferred>(amountOfData =>
				{
					if (this.WaitingDialogViewModel == null)
						return;
					waitingDialog.Message = this._resourceLoader.GetString("Code_DownloadingNoteMessage");
					waitingDialog.ProgressPercentage = amountOfData.Percentage;
				}));

				await this.LoadNoteSessionAsync(waitingDialog, noteSession);
			}
			catch (Exception)
			{
				await this.CloseNoteAsync();
				throw;
			}
		}

		/// <summary>
		/// 取得したノートセッションを読み込み、各パネルを購読させます。
		/// </summary>
		/// <param name="waitingDialog">待機ダイアログの ViewModel。</param>
		/// <param name="noteSession">ノートセッション。</param>
		private async Task LoadNoteSessionAsync(WaitingDialogViewModel waitingDialog, INoteSession noteSession)
		{
			waitingDialog.Message = this._resourceLoader.GetString("Code_ReadingNoteMessage");
			// The bar is reset to zero because reading the session reports its own percentage,
			// separate from the download's.
			waitingDialog.ProgressPercentage = 0d;

			this.NoteSessionViewModel = this._noteSessionViewModelFactory.Create(noteSession, this._isScreenSharing);
			await this.NoteSessionViewModel.LoadSessionAsync(waitingDialog.CancellationToken, new Progress<AmountOfData>(amountOfData =>
			{
				if (this.WaitingDialogViewModel == null)
					return;
				waitingDialog.ProgressPercentage = amountOfData.Percentage;
			}));

			// 画面共有の相手方状態が変更されたら
			this.ScreenSharingSyncState.ReceiverStateChanged += this._screenSharingSyncState_ReceiverStateChanged;
			this._courseManagementToolPanelViewModel.ScreenLocked += this._courseManagementToolPanelViewModel_ScreenLocked;

			await this._courseManagementToolPanelViewModel.SubscribeAsync(noteSession, waitingDialog.CancellationToken);
			await this._screenReceiverViewViewModel.SubscribeAsync(noteSession, waitingDialog.CancellationToken);
			await this._screenSharingStatusViewViewModel.SubscribeAsync(noteSession);

			// IsOpened becomes true only after all three subscriptions complete; any earlier
			// failure or cancellation skips it.
			this.IsOpened = true;
		}
	}
}
