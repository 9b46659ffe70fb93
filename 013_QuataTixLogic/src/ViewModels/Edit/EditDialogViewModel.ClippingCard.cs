/*
 * Lets the user pick one file, turns it into one or more cards appended to the dialog's current
 * series, and then saves. The picker runs under a token from the system-popup cancellation
 * context, and everything after it runs inside a progress scope. The lowercased file extension
 * chooses the PDF, picture or media branch, and media is split again by the stream types it
 * contains. A file whose extension is in none of the lists adds nothing and saves nothing.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Logic.Businesses;
using QuataTix.Logic.Data.Common;
using QuataTix.Logic.Data.Networking;
using QuataTix.Logic.Messages;
using QuataTix.Logic.Messages.ActionParameters;
using QuataTix.Logic.Models.Notes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.System;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.GlobalMessaging;
using QuataTix.Logic.Services.Logging;
using QuataTix.Logic.Services.Navigations.NavigationParameters;
using QuataTix.Logic.Services.Notes;
using QuataTix.Logic.Services.Notes.Serializations;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.Services.SystemPopupCancellations;
using QuataTix.Logic.Settings;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.UI;
using CardSeriesView = DravoNia.Series.SeriesView<QuataTix.Logic.ViewModels.Cards.CardViewModel>;

using DravoNiaDX;

namespace QuataTix.Logic.ViewModels.Edit
{
	public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IPrintCallback
	{
		/// <summary>
		/// Returns without effect when no card is selected, when there is no series view, or when
		/// the picker returns null.
		/// </summary>
		private async Task AddClippingCardAsync()
		{
            if (this.SelectedCard == null)
                return;

            if (this.CardSeriesView == null)
                return;

			StorageFile file;

			// The token provider is disposed as soon as the picker returns, so this cancellation
			// covers only the picker popup.
			using (var systemPopupCancellationTokenProvider = _systemPopupCancellationTokenContext.GetTokenProvider())  // アイテム選択時のキャンセルをできるように
			{
				file = await FilePickerLauncher.PickSingleFileAsync(systemPopupCancellationTokenProvider.Token);
				if (file == null)
					return;
			}

			// The progress scope lasts through card creation and saving, and it also covers the
			// exception thrown for unsupported media.
			using (var progressStateInner = _showProgressState.BeginProcessing())
			{
				var fileType = file.FileType.ToLower();

				// Because the extension is lowercased first, ".PDF" and ".pdf" match the same
				// list.
				if (FileExtensions.PdfFileExtensions.Contains(fileType.ToLowerInvariant()))
				{
					var cards = await _noteSessionViewModel.AddPdfCardsAsync(file, null);
					this.AddToCurrentSeries(cards);

					await SaveDirtyAsync();
				}
				else if (FileExtensions.PictureFileExtensions.Contains(fileType.ToLowerInvariant()))
				{
					var cancellationToken = CancellationToken.None;

					if (await PictureCardDispenser.IsShringRequiredAsync(file, cancellationToken))
					{
						// The card is built from the shrunk temporary copy, and Detach is called
						// on it before the Using scope ends.
						await Awaitables.Using(() => TemporaryFile.ShrinkAsync(file)).ProcessAsync(async shrinkedFile =>
						{
							var card = await _noteSessionViewModel.AddPictureCardAsync(shrinkedFile.Ref, false);
							shrinkedFile.Detach();

							this.AddToCurrentSeries(card);
						});
					}
					else
					{
						var card = await _noteSessionViewModel.AddPictureCardAsync(file, false);

						this.AddToCurrentSeries(card);
					}

					await SaveDirtyAsync();
				}
				else if (FileExtensions.MediaFileExtensions.Contains(fileType.ToLowerInvariant()))
				{
					var mediaStreamType = await MediaReader.GetMediaStreamTypesAsync(file);

					// 動画
					if (mediaStreamType.HasFlag(MediaStreamTypes.Video))
					{
						// Video is checked first, so a file that has both video and audio streams
						// becomes a video card. Item1 is the byte limit, and Item2 goes into the
						// error title.
						var serverCapabilities = _userSessionService.SignedInUser.GetCapabilities();
						var maxBytes = serverCapabilities.GetMaxVideoFileBytes();

						// An oversized video only shows the message; no card is added and nothing
						// is saved.
						if (await VideoCardDispenser.IsOverMaxBytesAsync(file, maxBytes.Item1))
						{
							await _messageDialogService.ShowResourceAsync(
								new ResourceStringResolver("Code_VideoSizeErrorMessage"),
								new ResourceStringResolver("Code_VideoSizeErrorTitle", maxBytes.Item2));
						}
						else
						{
							var card = await _noteSessionViewModel.AddVideoCardAsync(file, false, "Picture");

							this.AddToCurrentSeries(card);

							await SaveDirtyAsync();
						}
					}
					// 音声のみ
					else if (mediaStreamType.HasFlag(MediaStreamTypes.Audio))
					{
						var card = await _noteSessionViewModel.AddAudioCardAsync(file, "Picture");

						this.AddToCurrentSeries(card);

						await SaveDirtyAsync();
					}
					// メディアはメディアだが、それだけ
					else
					{
						// This covers media that has neither a video nor an audio stream, and the
						// exception propagates to the caller of this method.
						throw new Exception(_resourceLoader.GetString("Code_NotSupportedFile"));
					}
				}
			}
		}
	}
}
