/*
 * Turns one imported file into a list of note cards, choosing the path by its lowercased
 * extension. PDFs become page cards, and pictures become one picture card, first shrunk into a
 * temporary copy when required. Media files become a video or audio card depending on the streams
 * they contain. A video over the signed-in user's size limit shows a message dialog and yields an
 * empty list, and a media file with neither stream throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Windows.ApplicationModel.Resources;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Printing;

using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.ViewModels.Cards.Gadgets;
using Prism.Mvvm;

namespace QuataTix.ViewModels.Cards
{
    /// <summary>
    /// ノート セッション ビュー モデルのクラスです。
    /// </summary>
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        /// <summary>
        /// ファイルからカード リストを作成します。
        /// </summary>
        private async Task<IList<ICard>> CreateCardListAsync(
            StorageFile file,
            IProgress<double> progress,
            CancellationToken cancellationToken,
            IUserSessionService userSessionService,
            IMessageDialogService messageDialogService)
        {
            // Every branch returns this list, so callers get an empty list rather than null when
            // no card is made.
            var cardList = new List<ICard>();

            var type = file.FileType.ToLower();

            // Each group check returns, so a file takes at most one path; the PDF path leaves
            // progress reporting to CreatePdfPageCardsAsync.
            if (FileExtensions.PdfFileExtensions.Contains(type.ToLowerInvariant()))
            {
                var newCardList = await this.CreatePdfPageCardsAsync(file, false, progress, cancellationToken);
                cardList.AddRange(newCardList);
                return cardList;
            }

            if (FileExtensions.PictureFileExtensions.Contains(type.ToLowerInvariant()))
            {
                // When shrinking is required, the card is built from the shrunk temporary copy
                // with saveFile true; otherwise the original file is used with saveFile false.
                if (await PictureCardDispenser.IsShringRequiredAsync(file, cancellationToken))
                {
                    await Awaitables.Using(() => this.CreatePictureTemporaryFileAsync())
                        .ProcessAsync(async (shrunkFile) =>
                        {
                            await PictureCardDispenser.ShrinkAsync(file, shrunkFile.Ref, cancellationToken);
                            var card = await this.CreatePictureCardFromFileAsync(shrunkFile.Ref, saveFile: true, cancellationToken: cancellationToken);
                            // Detach runs only after the card exists, so if shrinking or card
                            // creation throws, the temporary file is still attached to the Using
                            // scope.
                            shrunkFile.Detach();
                            cardList.Add(card);
                        });
                    // Progress is reported on a 0 to 100 scale, jumping straight to 100 once the
                    // single card is done.
                    progress.Report(100.0);
                }
                else
                {
                    var card = await this.CreatePictureCardFromFileAsync(file, saveFile: false, cancellationToken: cancellationToken);
                    cardList.Add(card);
                    progress.Report(100.0);
                }
                return cardList;
            }

            if (FileExtensions.MediaFileExtensions.Contains(type.ToLowerInvariant()))
            {
                var streamTypes = await MediaReader.GetMediaStreamTypesAsync(file);
                if (streamTypes.HasFlag(MediaStreamTypes.Video))
                {
                    var capabilities = userSessionService.SignedInUser.GetCapabilities();
                    // Item1 is the byte limit checked against the file, and Item2 is passed to the
                    // dialog title's resource string.
                    var maxBytesData = capabilities.GetMaxVideoFileBytes();

                    if (await VideoCardDispenser.IsOverMaxBytesAsync(file, maxBytesData.Item1))
                    {
                        await messageDialogService.ShowResourceAsync(new ResourceStringResolver(
                            "Code_VideoSizeErrorMessage"),
                            new ResourceStringResolver(
                            "Code_VideoSizeErrorTitle",
                                maxBytesData.Item2));

                        // The oversized video is reported to the user and not thrown, so the
                        // caller sees no card.
                        return cardList;
                    }

                    var card = await this.CreateVideoCardAsync(file, false, cancellationToken);
                    cardList.Add(card);
                    progress.Report(100.0);
                    return cardList;
                }

                // Video is tested first, so a file with both video and audio streams becomes a
                // video card.
                if (streamTypes.HasFlag(MediaStreamTypes.Audio))
                {
                    var card = await this.CreateAudioCardAsync(file, false, cancellationToken);
                    cardList.Add(card);
                    progress.Report(100.0);
                    return cardList;
                }

                throw new Exception(this._resourceLoader.GetString("Code_NotSupportedFile"));
            }

            // Extensions outside the PDF, picture and media groups fall through to an empty list
            // with no progress report.
            return cardList;
        }
    }
}
