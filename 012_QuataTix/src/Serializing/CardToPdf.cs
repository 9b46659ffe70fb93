/*
 * Renders each card to a temporary JPEG at A4 landscape size, adds that JPEG as one page of a
 * PdfBuilder, then saves the whole document into a temporary PDF file and returns it. Both kinds
 * of temporary file come from the caller's delegate, chosen by extension. Progress runs from 0 to
 * 100, and each card gets an equal share, split between rendering and adding its page.
 */
using Windows.Foundation;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNiaDX;
using DravoNia.UI.DX;
using QuataTix.ViewModels.Cards;
using DravoNiaPdf;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuataTix.Serializing {
	/// <summary>Converts cards into PDF format.</summary>
	public static class CardToPdf {

		/// <summary>Creates a PDF file from the cards.</summary>
		/// <param name="createTemporaryFileAsync">A delegate to create a temporary file.</param>
		/// <param name="producer">The producer name.</param>
		/// <param name="cards">The card models.</param>
		/// <param name="cancellationToken">An object that notifies the underlying operation of cancellation.</param>
		/// <param name="progress">An object that receives progress report.</param>
		/// <returns>A <see cref="TemporaryFile"/> object that contains the PDF data.</returns>
		public static async Task<TemporaryFile> CreatePdfFileAsync(Func<string, Task<TemporaryFile>> createTemporaryFileAsync, string producer, IList<CardViewModel> cards, System.Threading.CancellationToken cancellationToken, IProgress<double> progress) {
			Func<Task<TemporaryFile>> createTemporaryJpegFileAsync = () => createTemporaryFileAsync(".jpg");
			Func<Task<TemporaryFile>> createTemporaryPdfFileAsync = () => createTemporaryFileAsync(".pdf");
			using (PdfBuilder doc = new PdfBuilder(producer)) {
				// A4 landscape in inches: 297 mm by 210 mm divided by 25.4 mm per inch.
				var a4Size = new Size(297d / 25.4d, 210d / 25.4d);
				// PDF page units are points, 72 per inch, which gives about 842 by 595.
				var a4PointSize = new Size(a4Size.Width * 72d, a4Size.Height * 72d);
				// Asks the renderer for 150 pixels per inch, about 1754 by 1240 pixels.
				var a4ImageReqSize = new Size(a4Size.Width * 150d, a4Size.Height * 150d);
				// With 4 cards each card owns 25 percent of the progress. With no cards the loop
				// is skipped and only 100 is reported.
				var progressPerItem = 100d / cards.Count;
				var host = new DXImageRendererHost();
				for (int i = 0; i < cards.Count; i++) {
					var card = cards[i];
					var percentage = progressPerItem * i;
					await Awaitables.Using(createTemporaryJpegFileAsync).ProcessAsync(async (tempFile) => {
						Size renderSize;
						using (IRandomAccessStream jpegStream = await tempFile.Ref.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite)) {
							var jpegImageSize = await card.RenderToStreamAsync(host, a4ImageReqSize, true, DXImageContainerFormats.Jpeg, jpegStream, cancellationToken, new Progress<AmountOfDataTransferred>((entry) => {
								// Rendering fills only the first half of a card's share. For the
								// second of 4 cards at 50 percent rendered, this reports 25 + 0.5
								// * 25 * 0.5 = 31.25.
								progress.Report(percentage + entry.Percentage / 100d * progressPerItem * 0.5);
							}));
							// The page size is the JPEG's pixel size resized against the A4 point
							// box, so the page follows the rendered image's shape.
							renderSize = Math2D.Resize(jpegImageSize.Width, jpegImageSize.Height, a4PointSize.Width, a4PointSize.Height);
							// The stream is flushed and closed before the builder reads the JPEG
							// back by its file path.
							await jpegStream.FlushAsync();
						}
						await doc.AddJpegImagePageFromFileAsync(renderSize, tempFile.Ref.Path).AsTask(cancellationToken);
						progress.Report(percentage + progressPerItem);
					});
				}
				progress.Report(100d);
				// Cancellation is checked once after all pages are built and before the PDF is
				// saved.
				cancellationToken.ThrowIfCancellationRequested();
				var tempPdfFile = await Awaitables.Using(createTemporaryPdfFileAsync).ProcessWithDetachableAsync(async (tempFile) => {
					await doc.SaveToFileAsync(tempFile.Ref.Ref.Path);
					return tempFile.Detach();
				});
				return tempPdfFile;
			}
		}
	}
}
