/*
 * Adds camera capture, card removal, print page rendering and PDF export to the edit dialog, all
 * working on the current card series view. Capture and export pass files through TemporaryFile
 * wrappers inside Awaitables.Using scopes, and a file leaves its scope only when Detach is called
 * after its new owner has it. Removal and capture keep the view's current position valid. The
 * print callbacks turn a page index into the card at that position of the series.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.ViewModels.Edit
{
	public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback
	{
		public async Task AddPictureCardFromCameraAsync()
		{
			if (this.SelectedCard != null && this.CardSeriesView != null)
			{
				StorageFile file;
				// The token provider is disposed as soon as the camera returns, so cancellation
				// covers only the system camera popup.
				using (var myCts = this._systemPopupCancellationTokenContext.GetTokenProvider())
				{
					file = await CameraLauncher.CaptureFileAsync(myCts.Token);
				}
				if (file != null)
				{
					using (this._showProgressState.BeginProcessing())
					{
						await DravoNia.Foundation.Awaitables.Using(() => new TemporaryFile(file)).ProcessAsync((TemporaryFile tempFile) =>
						{
							return DravoNia.Foundation.Awaitables.Using(() => TemporaryFile.Create("jpg")).ProcessAsync(async (TemporaryFile shrinkedFile) =>
							{
								// The shrunk copy goes to a fresh jpg temporary file, and None
								// means shrinking cannot be cancelled once it starts.
								await PictureCardDispenser.ShrinkAsync(tempFile.Ref, shrinkedFile.Ref, CancellationToken.None);
								CardViewModel addedCard = await this._noteSessionViewModel.AddPictureCardAsync(shrinkedFile.Ref, true, null);
								// Detach comes only after the session has added the card, so the
								// shrunk file leaves the Using scope but the captured original
								// stays in its own scope.
								shrinkedFile.Detach();
								this.AddToCurrentSeries(addedCard);
							});
						});
					}
				}
			}
		}

		public async Task RemoveFromSeriesAsync()
		{
			if (this.CardSeriesView != null)
			{
				CardViewModel selectedCard = this.SelectedCard;
				if (selectedCard != null)
				{
					// The card is paused before the confirmation dialog opens.
					selectedCard.Pause();
					List<ResourceDialogCommand> list = new List<ResourceDialogCommand>();
					ResourceDialogCommand resourceDialogCommand = new ResourceDialogCommand();
					// The Id values are what the dialog returns: false for Cancel and true for OK.
					resourceDialogCommand.Id = false;
					resourceDialogCommand.Label = new ResourceStringResolver("Code_Cancel", new object[0]);
					resourceDialogCommand.CommandType = DialogCommandType.Cancel;
					list.Add(resourceDialogCommand);
					resourceDialogCommand = new ResourceDialogCommand();
					resourceDialogCommand.Id = true;
					resourceDialogCommand.Label = new ResourceStringResolver("Code_Ok", new object[0]);
					list.Add(resourceDialogCommand);
					object dialogResult = await this._messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_RemoveCardMessage", new object[0]), new ResourceStringResolver("Code_RemoveCardTitle", new object[0]), list);
					// A null result, meaning no command was chosen, is handled like Cancel and
					// leaves the card in place.
					if (dialogResult != null)
					{
						if ((bool)dialogResult)
						{
							using (this._showProgressState.BeginProcessing())
							{
								int previousPosition = this.CardSeriesView.CurrentPosition;
								// Clearing the current item first keeps the view from pointing at
								// the item that is about to be removed.
								this.CardSeriesView.MoveCurrentToPosition(-1);
								// The item is removed from its own group's items, found from its
								// group location, rather than from the flat view.
								GroupLocation groupLocation = CollectionViewHelper.GroupLocationFromItem(this.CardSeriesView, selectedCard);
								((ICollectionViewGroup)this.CardSeriesView.CollectionGroups[groupLocation.GroupIndex]).GroupItems.RemoveAt(groupLocation.GroupItemIndex);
								await this._noteSessionViewModel.RemoveCardsAsync(new List<CardViewModel>() { selectedCard });
								// When the last card is removed there is nothing left to show, so
								// the dialog goes back.
								if (this.CardSeriesView.Count <= 0)
								{
									await this.GoBackAsync();
								}
								else
								{
									// The old position is clamped into the shorter series.
									// Example: with 3 cards, removing the one at position 2 leaves
									// Count 2, so Min(1, 2) gives 1.
									int newPosition = Math.Max(0, Math.Min(this.CardSeriesView.Count - 1, previousPosition));
									this.CardSeriesView.MoveCurrentToPosition(newPosition);
								}
							}
						}
					}
				}
			}
		}

		public async Task<UIElement> PreparePreviewUIAsync(PrintPageDescription desc, int page, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
		{
			// The preview renders a thumbnail sized to the page's imageable area, taken from
			// CardSeriesView.
			BitmapImage image = await ((CardViewModel)this.CardSeriesView[page]).CreateThumbnailImageForPrintingAsync(this._printingImgeRendererHost, Math2D.Size(desc.ImageableRect), cancellationToken, new Progress<AmountOfDataTransferred>());
			return PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, image);
		}

		public async Task<UIElement> PreparePrintingUIAsync(PrintPageDescription desc, int page, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
		{
			Size imageRenderSize = PrintSpecification.GetImageRenderSize(desc);
			// Printing renders the full image at the size PrintSpecification gives and indexes
			// _cardSeries.View rather than CardSeriesView.
			BitmapImage image = await ((CardViewModel)this._cardSeries.View[page]).CreateImageAsync(this._printingImgeRendererHost, imageRenderSize, isContentLayoutAdjusting, cancellationToken, new Progress<AmountOfDataTransferred>());
			return PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, image);
		}

		public async Task ShowPrintUIAsync()
		{
			await PrintManager.ShowPrintUIAsync();
		}

		#region "PDF作成"

		public Task<StorageFile> ExportPdfAsync(string producer, string name)
		{
			// The factory returns null, so the candidate starts empty and is filled by Attach once
			// the PDF exists.
			return DravoNia.Foundation.Awaitables.Using<TemporaryFile>(() => null).ProcessAsync(async (AsyncDetachable<TemporaryFile> candidate) =>
			{
				using (var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, true, true))
				{
					waitingDialog.Message = this._resourceLoader.GetString("Code_ExportingToPdf");
					this.ExportProgressDialog = waitingDialog;
					try
					{
						TemporaryFile temporaryFile = await CardToPdf.CreatePdfFileAsync(this._noteSessionViewModel.CreateUserTemporaryFileAsync, producer, this.CardSeriesView.Cast<CardViewModel>().ToList(), waitingDialog.CancellationToken, new Progress<double>(entry => waitingDialog.ProgressPercentage = ProgressUtils.ClampProgressPercentage(entry)));
						candidate.Attach(temporaryFile);
					}
					finally
					{
						// The finally block clears the progress dialog and restores
						// IsVisibleControl even when creation fails or is cancelled.
						this.ExportProgressDialog = null;
						this.IsVisibleControl.Value = true;
					}
				}
				FileSavePicker fileSavePicker = new FileSavePicker();
				fileSavePicker.SuggestedFileName = name;
				fileSavePicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
				fileSavePicker.SettingsIdentifier = "DocumentsLibrary";
				fileSavePicker.FileTypeChoices.Add("PDF", FileExtensions.PdfFileExtensions.ToList<string>());
				StorageFile storageFile = await fileSavePicker.PickSaveFileAsync();
				if (storageFile == null)
				{
					// If the picker is cancelled, null is returned and the candidate is not
					// detached.
					return null;
				}
				using (this._showProgressState.BeginProcessing())
				{
					// The temporary PDF is moved onto the picked file and replaces it.
					await candidate.Ref.Ref.MoveAndReplaceAsync(storageFile);
				}
				// The double Detach takes the file out of both wrapper layers and returns it to
				// the caller.
				return candidate.Detach().Detach();
			});
		}

		#endregion
	}
}
