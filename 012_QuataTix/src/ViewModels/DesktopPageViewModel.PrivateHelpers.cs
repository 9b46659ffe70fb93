/*
 * Shows a note-picking dialog on the shared top-popup queue and opens the chosen note. It also
 * captures a photo or video and adds it as a card to the current note session, then saves. The
 * dialog is posted again after a storage cancellation, or after an error the exception service
 * reports as handled. Captured pictures at or above the size threshold are shrunk into a new
 * session JPEG first, and only that copy is added.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.ViewModels.SelectNote;
using Prism.Windows.AppModel;
using Prism.Windows.Mvvm;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Core;
using QuataTix.ViewModels.Cards;
using QuataTix.Services;

namespace QuataTix.ViewModels
{
    public sealed partial class DesktopPageViewModel : ViewModelBase, IDesktopPageViewModel, ICurrentNoteProxy, Services.Print.IPrintCallback
    {
        #region private helper methods

        /// <summary>The top popups, run one at a time in the order they are queued.</summary>
        private readonly TaskQueue _topPopupQueue = new TaskQueue();

        void OpenNoteWithDialog()
        {
            // Posting onto the queue keeps this dialog from overlapping other top popups; the
            // queue's cancellation token goes unused here.
            _topPopupQueue.Post(async (cancellationToken) =>
            {
                try
                {
                    // The processing scope covers both the dialog and the note opening, and it is
                    // disposed on return, cancel or exception.
                    using (this.DialogState.BeginProcessing())
                    {
                        var noteId = (await _selectNoteDialogViewModel.ShowDialogWithCoursesAsync(_userSession));
                        // A cancelled selection returns without opening anything.
                        if (noteId.IsCancelled)
                            return;

                        // Only reached with a confirmed selection, so Data is the chosen note id.
                        await OpenNoteAsync(noteId.Data);
                    }
                }
                catch (DialogAbortedException) { } // クイックアクションを押した後にオーバーレイダイアログをタップキャンセルした場合
                catch (OperationCanceledException)
                {
                    // ストレージ操作中断時に、ダイアログを再度表示する
                    OpenNoteWithDialog();
                }
                catch (Exception ex)
                {
                    // A handled exception posts a fresh dialog as a new queue item; an unhandled
                    // one is swallowed with nothing reopened.
                    if (_exceptionHandlingService.HandleException(ex))
                        OpenNoteWithDialog();
                }
            });
        }

        async Task DravoNiaCameraCaptureAndAddSessionAsync()
        {
            // With no note open the method returns at once and nothing is captured.
            if (IsOpened)
            {
                StorageFile file;
                // The user setting chooses between the in-app camera view and the system camera
                // launcher.
                if (_userSettingsRepository.GetInternalCameraEnabledSetting())
                {
                    // アプリ内撮影
                    file = await ShowCameraViewAsync();
                }
                else
                {
                    // カメラ撮影処理
                    using (var cancellationTokenProvider = _systemPopupCancellationTokenContext.GetTokenProvider())
                    {
                        // The token provider lives only for the capture call and is disposed once
                        // the file comes back.
                        file = await CameraLauncher.CaptureFileAsync(cancellationTokenProvider.Token);
                    }
                }

                // A null file ends the method with nothing added or saved.
                if (file != null)
                {
                    // ファイルが取得できた
                    using (ShowProgressBarState.BeginProcessing())
                    {
                        // Each branch that adds a card calls Detach on the file it added; a file
                        // of any other type stays attached to the wrapper when it is disposed.
                        await Awaitables.Using(() => new TemporaryFile(file)).ProcessAsync(async (capturedFile) =>
                        {
                            var ext = file.FileType.ToLower();
                            // A file whose extension is in neither the picture nor the video list
                            // falls through with no card and no save.
                            if (FileExtensions.PictureFileExtensions.Contains(ext.ToLowerInvariant()))
                            {
                                var fileProp = await file.GetBasicPropertiesAsync();
                                // With CancellationToken.None, neither creating the temporary file
                                // nor shrinking can be cancelled.
                                var cancellationToken = CancellationToken.None;
                                if (fileProp.Size >= ImageSizeChecker.ShrinkRequiredFileSize)
                                {
                                    // The shrunk output goes to a new .jpg temporary file in the
                                    // user session, and that copy becomes the card instead of the
                                    // capture.
                                    await Awaitables.Using(async () => await _userSession.CreateUserTemporaryFileAsync(".jpg", cancellationToken)).ProcessAsync(async (shrinkedFile) =>
                                    {
                                        await QuataTix.Services.Sessions.Dispensers.PictureCardDispenser.ShrinkAsync(capturedFile.Ref, shrinkedFile.Ref, cancellationToken);
                                        await this.NoteSessionViewModel.AddPictureCardAsync(shrinkedFile.Ref, true, "Capture");
                                        shrinkedFile.Detach();
                                    });
                                }
                                else
                                {
                                    await this.NoteSessionViewModel.AddPictureCardAsync(capturedFile.Ref, true, "Capture");
                                    capturedFile.Detach();
                                }

                                // The save comes after the card is added, so the new card is part
                                // of what gets written.
                                await this.SaveDirtyAsync(false);
                            }
                            else if (FileExtensions.VideoFileExtensions.Contains(ext.ToLowerInvariant()))
                            {
                                await this.NoteSessionViewModel.AddVideoCardAsync(capturedFile.Ref, true, "Capture");
                                capturedFile.Detach();

                                await this.SaveDirtyAsync(false);
                            }
                        });
                    }
                }
            }
        }

        #endregion
    }
}
