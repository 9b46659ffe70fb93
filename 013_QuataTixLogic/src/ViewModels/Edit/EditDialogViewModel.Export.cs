/*
 * Exports the edited note as a PDF or an MP4 video, asks the user for confirmation, and keeps the
 * card's zoom in step with the dialog's visibility. Both exports build a suggested name from the
 * course title, the formatted signed-in user and the note name. They write the file, then offer to
 * open it with an app the user picks. The PDF is rendered into a temporary file by ExportPdfAsync
 * and then copied into the Documents library. The video goes to a location picked in a save
 * picker, with each card of CardSeriesView as one scene, while ExportProgressDialog shows progress
 * and allows cancelling.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using DravoNiaDX;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Mvvm;
using Windows.ApplicationModel.Resources;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Popups;

namespace QuataTix.Logic.ViewModels.Edit
{
	public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IPrintCallback
	{
		private async Task SaveAsPdfAsync()
		{
			var courseName = _noteSessionViewModel.CourseTitle;
			var noteName = _noteSessionViewModel.Header.NoteName;
			var schoolClassName = UserNameFormatter.Format(_userSessionService.SignedInUser.PersonalUser);
			// Characters are escaped before clipping, so the 100-character limit counts the
			// escaped text; for example, "Math", "ClassA" and "Note1" give "Math_ClassA_Note1".
			var suggestedFileName = RemoteDataHelper.EscapeInvalidFileNameChars(string.Format("{0}_{1}_{2}", courseName, schoolClassName, noteName));
			suggestedFileName = StringHelper.Clip(suggestedFileName, 100);

			var destinationFile = await SaveAsPdfAsync(suggestedFileName);
			// A null result means the PDF export was interrupted, so no message is shown.
			if (destinationFile == null) return;

			var buttons = new List<ResourceDialogCommand>();
			buttons.Add(new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_OpenWithOtherApp") });
			buttons.Add(new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Close"), CommandType = DialogCommandType.Cancel });

			// Only the button with Id true opens the file; a null answer (dismissed) or false ends
			// the method.
			var answer = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", destinationFile.Path), buttons);
			if (answer == null) return;
			if ((bool)answer == false) return;

			// 外部アプリで開く
			var options = new Windows.System.LauncherOptions();
			options.DisplayApplicationPicker = true;
			// The picker lets the user choose the app; the launch result is not used.
			var launchedApp = await Windows.System.Launcher.LaunchFileAsync(destinationFile, options);
		}
			
		private async Task SaveAsVideoAsync()
		{
			// Pauses the selected card before exporting, if there is one.
			SelectedCard?.Pause();

			var courseName = _noteSessionViewModel.CourseTitle;
			var noteName = _noteSessionViewModel.Header.NoteName;
			var schoolClassName = UserNameFormatter.Format(_userSessionService.SignedInUser.PersonalUser);
			var suggestedFileName = RemoteDataHelper.EscapeInvalidFileNameChars(string.Format("{0}_{1}_{2}", courseName, schoolClassName, noteName));
			suggestedFileName = StringHelper.Clip(suggestedFileName, 100);

			var filePicker = new Windows.Storage.Pickers.FileSavePicker()
			{
				SuggestedFileName = suggestedFileName,
				SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.VideosLibrary,
				// キャッシュのキー
				SettingsIdentifier = "VideosLibrary",
			};
			filePicker.FileTypeChoices.Add("MP4", new string[] { ".mp4" });

			var destinationFile = await filePicker.PickSaveFileAsync();
			// Null means the user cancelled the picker, so nothing is written.
			if (destinationFile == null) return;

			// The dialog is published through ExportProgressDialog for its lifetime; its
			// cancellation token is what stops the export.
			using (var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, true, true))
			{
				waitingDialog.Message = _resourceLoader.GetString("Code_ExportingToMovie");
				this.ExportProgressDialog = waitingDialog;
				try
				{
					// Empties the file first, so the movie, written from position 0 through a
					// read-write stream, leaves no bytes of an earlier, longer file behind.
					await FileIO.WriteBytesAsync(destinationFile, new byte[0]);

					var movieMaker = new DXMovieMaker();
					// Scenes are added in the order the cards appear in CardSeriesView.
					foreach (CardViewModel card in CardSeriesView)
					{
						movieMaker.AddScene(card);
					}

					using (var writeStream = await destinationFile.OpenAsync(FileAccessMode.ReadWrite))
					{
						double videoProgressPercentage = 0;
						var hasAudio = false;
						double audioProgressPercentage = 0;
						// Cancelling through the waiting dialog ends this await with an exception,
						// so the "saved" message below is skipped, while the finally block still
						// runs.
						await movieMaker.RunAsync(new DXMovieMakerSettings(1920, 1080, 7000000), writeStream).AsTask(waitingDialog.CancellationToken, new Progress<DXMovieProgress>(entry =>
						{
							if (entry.ProgressType == DXMovieProgressType.Video)
							{
								// For example, Proceeded 30 of Total 60 gives 50.
								videoProgressPercentage = (double)entry.Proceeded / entry.Total * 100;
							}
							if (entry.ProgressType == DXMovieProgressType.Audio)
							{
								// Once any audio entry arrives, hasAudio stays true for the rest
								// of the export.
								hasAudio = true;
								audioProgressPercentage = (double)entry.Proceeded / entry.Total * 100;
							}

							double percentage;
							if (hasAudio)
							{
								// Video and audio count equally: 80 and 40 give 60. When audio
								// first reports, progress can fall, since 80 and 0 give 40.
								percentage = DravoNia.Foundation.ProgressUtils.ClampProgressPercentage((videoProgressPercentage + audioProgressPercentage) * 0.5);
							}
							else
							{
								percentage = DravoNia.Foundation.ProgressUtils.ClampProgressPercentage(videoProgressPercentage);
							}
							waitingDialog.ProgressPercentage = percentage;
						}));
					}
				}
				finally
				{
					this.ExportProgressDialog = null;
					// Runs on success, failure or cancel, so the progress dialog never stays up
					// and the controls are shown again.
					this.IsVisibleControl.Value = true;
				}
			}
		

			var buttons = new List<ResourceDialogCommand>();
			buttons.Add(new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_OpenWithOtherApp") });
			buttons.Add(new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Close"), CommandType = DialogCommandType.Cancel });

			var answer = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", destinationFile.Path), buttons);
			if (answer == null) return;
			if ((bool)answer == false) return;

			// 外部アプリで開く
			var options = new Windows.System.LauncherOptions();
			options.DisplayApplicationPicker = true;
			var launchedApp = await Windows.System.Launcher.LaunchFileAsync(destinationFile, options);
		}

		private async Task<bool> ConfirmationAsync(string resourceId)
		{
			var buttons = new List<ResourceDialogCommand>();
			buttons.Add(new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Cancel") });
			buttons.Add(new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_OK") });

			var answer = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver(resourceId), buttons);
			// Cancel maps to false and OK to true; dismissing the dialog (null) also counts as
			// false.
			return answer != null && (bool)answer;
		}

		// NoteList が直接 IsVisible 等を更新する事がある。
		async void IEditDialogViewModel.SetVisibleState(VisibleState state, bool isClipped)
		{
			try
			{
				// An unchanged state does nothing, so OnShown runs only on a real change.
				if (this.VisibleState == state) return;

				// OnShown runs only on a change into Showing from any other state.
				if (this.VisibleState != VisibleState.Showing && state == VisibleState.Showing)
				{
					// 表示されたときの初期化処理
					this.OnShown();
				}

				if (state == VisibleState.Hidden)
				{
					if (this.SelectedCard != null)
					{
						// A clipped card, or a zoom above 2, goes through OnPreviewHiding; a zoom
						// between 1 and 2 (for example 1.5) is reset to the centre at scale 1.
						if (isClipped || this.SelectedCard.CurrentZoom.Scale > 2)
						{
							// カードが最大化のままだったら元に戻す。
							this.SelectedCard.OnPreviewHiding();
						}
						else if (this.SelectedCard.CurrentZoom.Scale > 1)
						{
							// 最大化していたら元に戻す。
							this.SelectedCard.RequestZoom(new DXZoom { Center = new Point(0.5, 0.5), Scale = 1 });
						}
					}
				}
				else if (state == VisibleState.Visible || state == VisibleState.Showing)
				{
					// 表示時は最大化する。
					this.SelectedCard?.OnPreviewShowing();
				}
				// The state is stored only after the card handling, so an exception leaves the old
				// state in place.
				this.VisibleState = state;
				return;
			}
			catch (Exception exception)
			{
				_exceptionHandlingService.HandleException(exception);
			}
			// Reached only when an exception was handled, because the success path returns before
			// it.
			await this.AbortDialogAsync();
		}

		async Task<StorageFile> SaveAsPdfAsync(string name)
		{
			// Invariant culture keeps the producer string, for example "AppName 1.0", the same in
			// every locale.
			var producer = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", this._appPackageInformationService.GetAppName(), this._appPackageInformationService.GetVersionString());
			// The temporary file lives only inside this scope; the PDF survives only as the copy
			// made below.
			return await Awaitables.Using(() => new AsyncDetachable<TemporaryFile>()).ProcessAsync(async detachable =>
			{
				var saved = await this.ExportPdfAsync(detachable.Object, producer, null);
				if (!saved) return null; // the saving function was interrupted.

				var destinationFolder = KnownFolders.DocumentsLibrary;
				// GenerateUniqueName gives a new name instead of overwriting a file that already
				// has this name.
				var destinationFile = await destinationFolder.CreateFileAsync(name + ".pdf", CreationCollisionOption.GenerateUniqueName);
				detachable.Object.CopyTo(destinationFile);
				return destinationFile;
			});
		}
	}
}
