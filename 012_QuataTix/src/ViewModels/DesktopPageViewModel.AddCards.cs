/*
 * Adds cards to the open note: picked files become a linked group of cards, and drawn, title, web
 * page and map cards are added one at a time. The import and add methods return at once when no
 * note is open, hand the work to NoteSessionViewModel, then call SaveDirtyAsync.
 * ShowCameraViewAsync returns the captured file, or rewraps camera errors with localized messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.Series;
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.SelectNote;

namespace QuataTix.ViewModels
{
	public sealed partial class DesktopPageViewModel :
		Prism.Windows.Mvvm.ViewModelBase, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
	{
		/// <summary>
		/// 選択したファイルをカードとして取り込み、グループとして配置する
		/// </summary>
		/// <returns></returns>
		private async Task ImportFilesAsync()
		{
			if (!this.IsOpened)
			{
				return;
			}

			IReadOnlyList<StorageFile> files;
			// The token provider is disposed once picking ends, so it only covers the picker, not
			// the later import.
			using (var tokenProvider = this._systemPopupCancellationTokenContext.GetTokenProvider())
			{
				files = await FilePickerLauncher.PickMultipleFilesAsync(this._userSessionService.SignedInUser, tokenProvider.Token);
				if (files.Count <= 0)
				{
					return;
				}
			}

			// If any one file is unusable, the whole selection goes to the upload path and no
			// cards are created.
			if (files.Any(FileExtensions.IsUnusable))
			{
				await this.UploadLocalFilesAsync(files);
				return;
			}

			using (this.ShowProgressBarState.BeginProcessing())
			using (var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, true, true))
			{
				try
				{
					// The message shows a 1-based position, so with 3 files the second one reads
					// as 2 of 3.
					var count = 0d;
					var fileCount = files.Count;
					var format = this._resourceLoader.GetString("Code_Importing");
					waitingDialog.Message = string.Format(format, count + 1, fileCount);
					waitingDialog.CancelLabel = this._resourceLoader.GetString("Code_Cancel");
					waitingDialog.ProgressPercentage = 0;
					this.WaitingDialogViewModel = waitingDialog;
					this.IsWaitingWithDialog = true;

					// Each file's progress delta is divided by the file count, so all files
					// together fill the bar once. For example, with 4 files a delta of 20 adds 5.
					// Reports that arrive after the finally block clears WaitingDialogViewModel
					// are ignored.
					Action<double> reportProgress = delta =>
					{
						if (this.WaitingDialogViewModel == null)
						{
							return;
						}
						waitingDialog.ProgressPercentage += delta / fileCount;
					};

					var cards = new List<ICard>();
					foreach (var file in files)
					{
						waitingDialog.Message = string.Format(format, count + 1, fileCount);
						var created = await this._noteSessionViewModel.CreateCardsFromFileAsync(
							file,
							new Progress<double>(reportProgress),
							this._userSessionService,
							this._messageDialogService,
							waitingDialog.CancellationToken);
						cards.AddRange(created);
						count++;
					}

					// Links each card to the next one, so n cards make n-1 links. A single card or
					// an empty list makes no links.
					for (var i = 0; i < cards.Count - 1; i++)
					{
						cards[i].TryConnectTo(cards[i + 1], ConnectingOption.AsSameGroupIfPossible, false);
					}

					await this.NoteSessionViewModel.AddVariousCardsAsGroupAsync(cards, "Picture", waitingDialog.CancellationToken);
				}
				finally
				{
					// This runs on success, cancel or failure alike, so the dialog is always
					// closed and any cards already added are saved.
					this.IsWaitingWithDialog = false;
					this.WaitingDialogViewModel = null;
					await this.SaveDirtyAsync(true);
				}
			}
		}

		private async Task AddDrawnCardAsync()
		{
			if (!this.IsOpened)
			{
				return;
			}

			await this.NoteSessionViewModel.AddDrawnCardAsync("Drawn");
			await this.SaveDirtyAsync(false);
		}

		private async Task AddTitleCardAsync(TextCardTemplate textCardTemplate)
		{
			if (!this.IsOpened)
			{
				return;
			}

			await this.NoteSessionViewModel.AddTitleCardAsync(textCardTemplate, "Title");
			await this.SaveDirtyAsync(false);
		}

		private async Task AddWebPageCardAsync()
		{
			if (!this.IsOpened)
			{
				return;
			}

			await this.NoteSessionViewModel.ShareUriAsync("Web");
			await this.SaveDirtyAsync(false);
		}

		private async Task AddMapCardAsync()
		{
			if (!this.IsOpened)
			{
				return;
			}

			await this.NoteSessionViewModel.CaptureMapAsync(null, "Map");
			await this.SaveDirtyAsync(false);
		}

		// カメラ機能を起動する
		public async Task<Windows.Storage.StorageFile> ShowCameraViewAsync()
		{
			try
			{
				var result = await this._cameraDialogViewModel.ShowDialogAsync(this._noteSessionViewModel.Session);

				if(result.IsCancelled)
				{
					return null;
				}
				else if(result.Data.Error != null)
				{
					var innerException = result.Data.Error;

					// One specific HResult is shown as a localized camera-in-use message. Any
					// other error keeps its own message. The original error stays as the inner
					// exception.
					var message = innerException.HResult == DravoNia.Foundation.HResults.MF_E_HW_MFT_FAILED_START_STREAMING ?
						this._resourceLoader.GetString("Code_ErrorCameraAlreadyInUse") : innerException.Message;

					throw new Exception(message, innerException);
				}
				else
				{
					return result.Data.File;
				}
			}
			catch(UnauthorizedAccessException error)
			{
				throw new UnauthorizedAccessException(
					this._resourceLoader.GetString("Code_RequestCameraMicAccessCheck"), error);
			}
		}
	}
}
