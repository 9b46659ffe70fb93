/*
 * Exports the cards of the series view to an MP4 file chosen with a save picker, then offers to
 * open that file in another app. The selected card is paused and a name is suggested; dismissing
 * the picker ends the method with nothing written. The export runs inside a cancellable waiting
 * dialog that is published through ExportProgressDialog and whose message shows combined progress.
 * Nested finally blocks dispose the file stream, clear the dialog and make the controls visible
 * again, whether the export succeeds, fails or is cancelled.
 */
#pragma warning disable 1591, 1572, 1573

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using DravoNia.Annotations;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Formatting;
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Remote;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.Views;
using QuataTix.Views.Controls;

namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback {
        /// <summary>
        /// The selected card is paused before exporting so it is not playing while its scene is
        /// rendered.
        /// </summary>
        public async Task SaveVideoButton_ExecuteAsync() {
            // ensure selected card can be paused.
            var selectedCard = this.SelectedCard;
            if (selectedCard != null) {
                selectedCard.Pause();
            }

            var coursePath = this._noteSessionViewModel.CourseTitle;
            var notePath = this._noteSessionViewModel.Header.NoteName;
            var userName = UserNameFormatter.Format(this._userSessionService.SignedInUser.PersonalUser);
            // The name is course, user and note joined by underscores, with invalid file-name
            // characters escaped and the result clipped to 100 characters, e.g.
            // "Course_User_Note".
            var suggestName = StringHelper.Clip(RemoteDataHelper.EscapeInvalidFileNameChars(string.Format("{0}_{1}_{2}", coursePath, userName, notePath)), 100);
            var picker = new FileSavePicker()
            {
                SuggestedFileName = suggestName,
                SuggestedStartLocation = PickerLocationId.VideosLibrary,
                SettingsIdentifier = "VideosLibrary",
            };
            picker.FileTypeChoices["MP4"] = new[] { ".mp4" };

            var file = await picker.PickSaveFileAsync();
            // A null file means the picker was dismissed.
            if (file == null) {
                return;
            }

            using(var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, canCancel: true, hasProgressPercentage: true)) {
                var exportingText = this._resourceLoader.GetString("Code_ExportingToMovie");
                waitingDialog.Message = exportingText;
                this.ExportProgressDialog = waitingDialog;
                try {
                    // Writing zero bytes empties a file picked for overwrite, so a shorter video
                    // does not leave old bytes behind.
                    await FileIO.WriteBytesAsync(file, new byte[0]);

                    var scenes = new DXMovieMaker();
                    // Scenes are added in series-view order, so the video follows the card order.
                    foreach (CardViewModel card in this.CardSeriesView.Cast<CardViewModel>()) {
                        scenes.AddScene(card);
                    }

                    var fileStream = await file.OpenAsync(FileAccessMode.ReadWrite);
                    try {
                        double videoProgressPercentage = 0;
                        bool hasAudio = false;
                        double audioProgressPercentage = 0;

                        // The message shows the mean of the video and audio percentages, e.g.
                        // video 80 and audio 40 give "(60.00%)". Cancelling the waiting dialog
                        // cancels this task, and the resulting exception passes through the
                        // finally blocks and skips the saved-file message.
                        await scenes.RunAsync(new DXMovieMakerSettings(1920, 1080, 7000000), fileStream).AsTask(waitingDialog.CancellationToken, new Progress<DXMovieProgress>(progress => {
                            videoProgressPercentage = progress.videoProgressPercentage;
                            hasAudio = progress.hasAudio;
                            audioProgressPercentage = progress.audioProgressPercentage;
                            waitingDialog.Message = string.Format("{0} ({1:f2}%)", exportingText, (videoProgressPercentage + audioProgressPercentage) / 2);
                        }));
                    } finally {
                        // The stream is disposed even if the export throws or is cancelled.
                        fileStream?.Dispose();
                    }
                } finally {
                    // This cleanup runs on success, failure or cancellation, so the progress
                    // dialog is cleared and the controls are shown again.
                    this.ExportProgressDialog = null;
                    this.IsVisibleControl.Value = true;
                }
            }


            var cmds = new List<ResourceDialogCommand>();
            cmds.Add(new ResourceDialogCommand {
                Id = true,
                Label = new ResourceStringResolver("Code_OpenWithOtherApp"),
            });
            cmds.Add(new ResourceDialogCommand {
                Id = false,
                Label = new ResourceStringResolver("Code_Close"),
                CommandType = DialogCommandType.Cancel,
            });

            // The message includes the saved path; Id true asks to open the file and Id false is
            // the cancel command.
            var cmd = await this._messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", file.Path), cmds);
            // A null result (dialog dismissed) is treated like Close.
            if(cmd != null) {
                if((bool)cmd) {
                    var options = new LauncherOptions();
                    options.DisplayApplicationPicker = true;
                    // DisplayApplicationPicker lets the user choose which app opens the video.
                    await Launcher.LaunchFileAsync(file, options);
                }
            }
        }

    }
}
