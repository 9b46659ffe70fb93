/*
 * Captures a photo or video, turns it into a card placed in the current card series, and removes
 * the selected card once the user confirms. The capture source depends on a settings flag: either
 * an in-app capture routine or the system camera launcher. The launcher call runs under a
 * cancellation token. The captured file is wrapped in a temporary file that is discarded unless
 * Detach is called after a card has been created from it. Large pictures are first shrunk into a
 * second temporary file. Both flows run inside a processing-progress scope and persist their
 * changes with SaveDirtyAsync or SubmitEditAsync.
 */
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using DravoNia.Logging;
using QuataTix.Models.Materials;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.DataExchange;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.UI.Desktop;
namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// 編集画面のビューモデルです。
    /// </summary>
    /// <remarks>
    /// 編集画面、カード編集画面、テキストエディターはこのビューモデルを共有して、
    /// カードの新規作成、編集、シリーズ編集などの機能を提供します。
    /// アプリケーションのデータ変更を取り扱います。
    /// </remarks>
    public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IZoomInOutDialogSource, IPrintCallback
    {
        /// <summary>
        /// カメラで撮影し、撮影結果からカードを作ってカードシリーズに挿入します。
        /// </summary>
        async Task ExternalCameraAsync()
        {
            // Without a selected card and a series view, no capture is started at all.
            if (SelectedCard == null || CardSeriesView == null) { return; }

            StorageFile file;
            if (_cameraServiceSettingsRepository.GetInternalCameraEnabledSetting())
            {
                file = await DravoNiaCameraCaptureAsync();
            }
            else
            {
                // The token provider is disposed as soon as the launcher returns, so the token
                // covers only the capture call.
                using (var cancellationToken = this._systemPopupCancellationTokenContext.GetTokenProvider())
                {
                    file = await CameraLauncher.CaptureFileAsync(cancellationToken.Token);
                }
            }

            // A null file ends the method before any progress state is shown or any card is
            // created.
            if (file == null)
            {
                return;
            }

            // 撮影が完了したらカードを作り、カードシリーズに挿入する。
            using (_showProgressState.BeginProcessing())
            {
                // Every path inside this lambda that does not call Detach leaves the captured file
                // to be discarded with the wrapper.
                await Awaitables.Using(() => new TemporaryFile(file)).ProcessAsync(async tempFile =>
                {
                    var file_ = file.FileType.ToLower();
                    // The lower-cased extension picks the card type. A file matching neither the
                    // picture list nor the video list creates no card and is not saved.
                    if (FileExtensions.PictureFileExtensions.Contains(file_.ToLowerInvariant()))
                    {
                        var fileProperties = await file.GetBasicPropertiesAsync();
                        // At or above ShrinkRequiredFileSize the card is built from the shrunk
                        // copy, and the original tempFile is never detached.
                        if (fileProperties.Size >= ImageSizeChecker.ShrinkRequiredFileSize)
                        {
                            // 撮影した画像を縮小する。
                            await Awaitables.Using<TemporaryFile>(() => CreateTemporaryFileAsync()).ProcessAsync(async shrinkedFile =>
                            {
                                // CancellationToken.None means the shrink step runs to completion
                                // once started.
                                await PictureCardDispenser.ShrinkAsync(tempFile.Ref, shrinkedFile.Ref, System.Threading.CancellationToken.None);
                                var card_ = await _noteSessionViewModel.AddPictureCardAsync(shrinkedFile.Ref, true);

                                // ここまで成功したらファイルは破棄されないようにする。
                                shrinkedFile.Detach();

                                // The card joins the series only after its backing file has been
                                // detached.
                                AddToCurrentSeries(card_);
                            });
                        }
                        else
                        {
                            var card = await _noteSessionViewModel.AddPictureCardAsync(tempFile.Ref, true);

                            // ここまで成功したらファイルは破棄されないようにする。
                            tempFile.Detach();

                            AddToCurrentSeries(card);
                        }
                        // Saving follows the insertion in both picture branches.
                        await SaveDirtyAsync();
                    }
                    else if (FileExtensions.VideoFileExtensions.Contains(file_.ToLowerInvariant()))
                    {
                        var card = await _noteSessionViewModel.AddVideoCardAsync(tempFile.Ref, true);

                        // ここまで成功したらファイルは破棄されないようにする。
                        tempFile.Detach();

                        AddToCurrentSeries(card);
                        await SaveDirtyAsync();
                    }
                });
            }
        }

        /// <summary>
        /// Shows the camera dialog for the current session. It returns null on cancel and the file
        /// on success, and throws an exception carrying a resource message for any capture error.
        /// </summary>
        async Task<StorageFile> ExternalCameraCaptureAsync()
        {
            try
            {
                var captureResult = await _cameraDialogViewModel.ShowDialogAsync(_noteSessionViewModel.Session);

                if (captureResult.IsCancelled) { return null; }

                if (captureResult.Data.Error == null)
                {
                    return captureResult.Data.File;
                }

                // エラー処理
                var error = captureResult.Data.Error;
                // Only this HResult maps to the camera-in-use message. Other errors keep their own
                // message, and the original error becomes the inner exception.
                throw new Exception(error.HResult == HResults.MF_E_HW_MFT_FAILED_START_STREAMING ? _resourceLoader.GetString("Code_ErrorCameraAlreadyInUse") : error.Message, error);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access denial is rethrown with a message asking the user to check camera and
                // microphone access, wrapping the original exception.
                throw new UnauthorizedAccessException(_resourceLoader.GetString("Code_RequestCameraMicAccessCheck"), ex);
            }
        }

        async Task NextCardAsync()
        {
            if (CardSeriesView == null) { return; }
            var card = SelectedCard;
            if (card == null) { return; }

            // Playback of the card is paused before the confirmation dialog appears.
            card.Pause();

            var removeCommands = new List<ResourceDialogCommand>
            {
                new ResourceDialogCommand {Id = false, Label = new ResourceStringResolver("Code_Cancel"), CommandType = DialogCommandType.Cancel },
                new ResourceDialogCommand {Id = true, Label = new ResourceStringResolver("Code_Ok") },
            };
            // The result is the chosen command's Id, false for Cancel and true for OK, or null if
            // no command was chosen.
            var result = await _messageDialogService.ShowResourceAsync(
                new ResourceStringResolver("Code_RemoveCardFromGroupMessage"),
                new ResourceStringResolver("Code_RemoveCardTitle"),
                removeCommands);

            // 「はい」が押された場合は、カードを削除して次のカードを表示します。
            if (result != null && (bool)result)
            {
                using (_showProgressState.BeginProcessing())
                {
                    // The current position is saved before the current item is cleared, because it
                    // becomes the target for the next card.
                    var insertPosition = CardSeriesView.CurrentPosition;
                    CardSeriesView.MoveCurrentToPosition(-1);
                    // The card is removed from its group in the view first, then from the session.
                    var groupLocation = CollectionViewHelper.GroupLocationFromItem(CardSeriesView, card);
                    ((ICollectionViewGroup)CardSeriesView.CollectionGroups[groupLocation.GroupIndex]).GroupItems.RemoveAt(groupLocation.GroupItemIndex);
                    await _noteSessionViewModel.RemoveCardsAsync(new List<CardViewModel> { card });
                    // Count is read after removal, so zero means the deleted card was the last
                    // one.
                    if (CardSeriesView.Count <= 0)
                    {
                        // すべてのカードを削除した場合は、強制的に一覧画面に戻る
                        await SubmitEditAsync();
                    }
                    else
                    {
                        // 削除されたカードの位置にカーソルを合わせ、
                        // その位置にカードが無い場合は最後のカードに合わせる。
                        var next = Math.Max(0, Math.Min(CardSeriesView.Count - 1, insertPosition));
                        // Example: with three cards, deleting position 2 leaves a count of 2, so
                        // next = Max(0, Min(1, 2)) = 1, the new last card.
                        CardSeriesView.MoveCurrentToPosition(next);
                    }
                }
            }

        }

    }
}
