/*
 * Adds new cards to the open note and then saves it. Every method returns at once if no note is
 * open; otherwise it passes the work to NoteSessionViewModel and then calls SaveDirtyAsync. The
 * picker method picks the card kind from the chosen file's lowercased extension. It tries the PDF
 * list, then pictures, then media, and for media it reads the file's stream types to choose
 * between a video card and an audio card.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.SelectNote;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class DesktopPageViewModel : ViewModel, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
    {
        /// <summary>
        /// The drawn, text, web and map methods share one shape: guard, add with a fixed label,
        /// then save with false.
        /// </summary>
        private async Task TakeVideoUnsafeAsync()
        {
            if ((!this.IsOpened))
            {
                return;
            }
            await this.NoteSessionViewModel.AddDrawnCardAsync("Drawn");
            // Saving comes after the add so the new card is in what is written; the file-based
            // paths below pass true here instead.
            await this.SaveDirtyAsync(false);
        }

        private async Task AddTextUnsafeAsync(TextCardTemplate textCardTemplate)
        {
            if ((!this.IsOpened))
            {
                return;
            }
            // The caller's template is passed through unchanged.
            await this.NoteSessionViewModel.AddTitleCardAsync(textCardTemplate, "Title");
            await this.SaveDirtyAsync(false);
        }

        private async Task AddWebUnsafeAsync()
        {
            if ((!this.IsOpened))
            {
                return;
            }
            await this.NoteSessionViewModel.AddWebPageCardAsync("Web");
            await this.SaveDirtyAsync(false);
        }

        private async Task AddMapUnsafeAsync()
        {
            if ((!this.IsOpened))
            {
                return;
            }
            await this.NoteSessionViewModel.AddMapCardAsync("Map");
            await this.SaveDirtyAsync(false);
        }

        private async Task AttacheFromPickerUnsafeAsync()
        {
            if (!IsOpened)
            {
                return;
            }
            StorageFile file;
            // The token provider is disposed once the picker returns, so its cancellation covers
            // only the picker dialog.
            using (var cancellation = _systemPopupCancellationTokenContext.GetTokenProvider())
            {
                file = await FilePickerLauncher.PickSingleFileAsync(cancellation.Token);
            }
            // A null file ends the method with nothing added and nothing saved.
            if (file == null)
            {
                return;
            }
            // The progress state ends when this block exits, including on the early return for
            // large videos and on the thrown exception.
            using (ShowProgressBarState.BeginProcessing())
            {
                // An extension that matches none of the three lists falls through every branch:
                // nothing is added, nothing is saved and no error is raised.
                var attachedFileType = file.FileType.ToLower();
                if (FileExtensions.PdfFileExtensions.Contains(attachedFileType.ToLowerInvariant()))
                {
                    await NoteSessionViewModel.AddPdfCardsAsync(file, "Picture");
                    await SaveDirtyAsync(true);
                }
                else if (FileExtensions.PictureFileExtensions.Contains(attachedFileType.ToLowerInvariant()))
                {
                    // The shrink check runs with CancellationToken.None, so it cannot be
                    // cancelled.
                    var cancellationToken = CancellationToken.None;
                    // When shrinking is required, the card is built from the temporary resource's
                    // File rather than from the picked file.
                    if (await PictureCardDispenser.IsShringRequiredAsync(file, cancellationToken))
                    {
                        await Awaitables
                            .Using(() => TemporaryFile.CreateFromClipboardAsync(file))
                            .ProcessAsync(async resourceHandle =>
                            {
                                await NoteSessionViewModel.AddPictureCardAsync(resourceHandle.File, false, "Picture");
                            });
                    }
                    else
                    {
                        await NoteSessionViewModel.AddPictureCardAsync(file, false, "Picture");
                    }
                    await SaveDirtyAsync(true);
                }
                else if (FileExtensions.MediaFileExtensions.Contains(attachedFileType.ToLowerInvariant()))
                {
                    var mediaStreamType = await MediaReader.GetMediaStreamTypesAsync(file);
                    // Video is tested first, so a file that has both a video and an audio stream
                    // becomes a video card.
                    if (mediaStreamType.HasFlag(MediaStreamTypes.Video))
                    {
                        // Item1 is the byte limit the file is checked against, and Item2 is passed
                        // to the error title's resource string.
                        var maxVideoFileBytes = _userSessionService.SignedInUser.GetCapabilities().GetMaxVideoFileBytes();
                        bool isOverMaxBytes = await VideoCardDispenser.IsOverMaxBytesAsync(file, maxVideoFileBytes.Item1);
                        if (isOverMaxBytes)
                        {
                            // After the dialog the method returns with no card added and no save.
                            await _messageDialogService.ShowResourceAsync(
                                new ResourceStringResolver("Code_VideoSizeErrorMessage"),
                                new ResourceStringResolver("Code_VideoSizeErrorTitle", maxVideoFileBytes.Item2));
                            return;
                        }
                        await NoteSessionViewModel.AddVideoCardAsync(file, false, "Picture");
                        await SaveDirtyAsync(true);
                    }
                    else if (mediaStreamType.HasFlag(MediaStreamTypes.Audio))
                    {
                        await NoteSessionViewModel.AddAudioCardAsync(file, "Picture");
                        await SaveDirtyAsync(true);
                    }
                    else
                    {
                        // サポート対象でないものは弾く
                        throw new Exception(_resourceLoader.GetString("Code_NotSupportedFile"));
                    }
                }
            }
        }
    }
}
